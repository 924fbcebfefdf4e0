/*
 * Non-generic view of the envelope, exposing only the members that do not depend on TData, so any
 * DataTransferObject can be handled through it.
 */
using System;
using System.Collections.Generic;

namespace TELVILIO.DATA
{
    public interface IDataTransferObject
    {
        bool ReturnObject { get; set; }

        bool ReturnAddOn { get; set; }

        string DocTypeCode { get; set; }

        Dictionary<string, object[]> Conditions { get; set; }

        long RecordCount { get; set; }

        long RecordPosition { get; set; }

        DateTime ServerDateTime { get; set; }

        string NumberField { get; set; }
    }
}
