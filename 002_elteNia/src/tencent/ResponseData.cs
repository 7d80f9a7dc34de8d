/*
 * Plain data holder with four string properties, Error, RequestId, SessionId and Audio, each
 * stored in a private backing field with no validation or conversion.
 */
using System;

namespace elteNia.tencent
{
    class ResponseData
    {
        String error;

        public String Error
        {
            get { return error; }
            set { error = value; }
        }

        String requestid;

        public String RequestId
        {
            get { return requestid; }
            set { requestid = value; }
        }
        String sessionid;

        public String SessionId
        {
            get { return sessionid; }
            set { sessionid = value; }
        }
        String audio;

        /// <summary>
        /// Audio is typed as a string, so audio bytes must already be encoded as text by whoever
        /// sets it.
        /// </summary>
        public String Audio
        {
            get { return audio; }
            set { audio = value; }
        }
    }
}
