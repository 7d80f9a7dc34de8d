namespace elteNia.model
{
    /// <summary>
    /// Carries a value to the works page: a works-type filter name or a Works as JSON.
    /// </summary>
    public static class PageLoadParameter
    {
        public static string WorksPageParameter;
    }
}
