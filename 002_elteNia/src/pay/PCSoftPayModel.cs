using System;

namespace DubSoft.model.pay
{
    /// <summary>
    /// Reply of /pcSoftPay/prePay; time is set locally when the reply is cached.
    /// </summary>
    public class PCSoftPayModel
    {
        public DateTime time { get; set; }
        public string aliPay { get; set; }
        public string vxPay { get; set; }
    }

    /// <summary>
    /// The WeChat part of the pay reply.
    /// </summary>
    public class VXPayModel
    {
        public string code_url { get; set; }
    }
}
