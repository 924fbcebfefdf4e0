/*
 * Response details: record count and position, server date and time, and a field name.
 */
using System;

namespace TELVILIO.ServiceCommon
{
    public class ResponseHeader
    {
        public long RecordCount { get; set; }

        public long RecordPosition { get; set; }

        public DateTime ServerDateTime { get; set; }

        public string NumberField { get; set; }
    }
}
