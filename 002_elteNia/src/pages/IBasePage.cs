namespace elteNia.pages
{
    /// <summary>
    /// A page that receives data from the page hosting it.
    /// </summary>
    public interface IBasePage
    {
        void SetExtraData(object extraData);
    }
}
