namespace elteNia.model
{
    /// <summary>
    /// Reply of /sysOther/getSoftVersion.
    /// </summary>
    public class SysVersion
    {
        public string version { get; set; }
        public string url { get; set; }
    }

    /// <summary>
    /// Reply of xfYun/getTime: balance in hundredths of a yuan and free trials left.
    /// </summary>
    public class SysBill
    {
        public float words { get; set; }
        public int tryTimes { get; set; }
    }

    /// <summary>
    /// Membership data of /isRightVerificationCode and of the verification reply.
    /// </summary>
    public class Vip
    {
        public string type { get; set; }
        public string endTime { get; set; }
        public string registerCode { get; set; }
        public string version { get; set; }
    }
}
