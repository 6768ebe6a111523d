/*
 * Data-contract base for reply business content. The private fields are named after the JSON keys
 * so DataContractJsonSerializer fills them, and IsSuccess tests the business state.
 */
using System;
using System.Runtime.Serialization;

namespace Com.Fenrofen.OpenApi
{
    [Serializable()]
    [DataContract()]
    public class FenrofenResponse
    {
        /// <summary>
        /// Deserialization does not run field initializers, so these defaults hold only for objects
        /// made with new; a reply that lacks a key leaves that field null.
        /// </summary>
        [DataMember()]
        private string biz_state = "P";
        [DataMember()]
        private string rsp_code = "";
        [DataMember()]
        private String rsp_msg = "";
        [DataMember()]
        private String ref_msg_id;

        public String GetRefMsgId()
        {
            return ref_msg_id;
        }
        public void SetRefMsgId(String value)
        {
            ref_msg_id = value;
        }

        public String GetRspCode()
        {
            return rsp_code;
        }
        public void SetRspCode(String value)
        {
            rsp_code = value;
        }

        public String GetRspMsg()
        {
            return rsp_msg;
        }
        public void SetRspMsg(String value)
        {
            rsp_msg = value;
        }

        /// <summary>
        /// True only for state "S"; the default "P" or any other value gives false. The call needs
        /// a non-null state because it invokes Equals on the field.
        /// </summary>
        public bool IsSuccess()
        {
            return biz_state.Equals("S");
        }

        public string GetBizState()
        {
            return biz_state;
        }
        public void SetBizState(string state) {
            biz_state = state;
        }
    }
}
