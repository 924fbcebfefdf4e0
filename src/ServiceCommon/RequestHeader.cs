/*
 * Request options: a return flag, a document type code, a payload, and default and filter maps
 * from string to value arrays.
 */
using System.Collections.Generic;

namespace TELVILIO.ServiceCommon
{
    public class RequestHeader
    {
        public bool ReturnObject { get; set; }

        public string DocTypeCode { get; set; }

        public object Data { get; set; }

        public Dictionary<string, object[]> DefaultConditions { get; set; }

        public Dictionary<string, object[]> FilterConditions { get; set; }
    }
}
