/*
 * Generic envelope carrying a payload, an add-on, a mode, a success flag, errors, conditions and
 * paging counts.
 */
using System;
using System.Collections.Generic;

namespace TELVILIO.DATA
{
    public class DataTransferObject<TData, TDataAddOn> : IDataTransferObject
    {
        /// <summary>
        /// Errors starts as an empty list, so callers can add to it or join it without a null
        /// check; IsSuccess stays false until it is set.
        /// </summary>
        public DataTransferObject()
        {
            Errors = new List<string>();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so Errors is initialised here as well.
        /// </summary>
        public DataTransferObject(TData data)
            : this()
        {
            Data = data;
        }

        public TData Data { get; set; }

        public TDataAddOn DataAddon { get; set; }

        public TranMode Mode { get; set; }

        public bool IsSuccess { get; set; }

        public List<string> Errors { get; set; }

        public bool ReturnObject { get; set; }

        public bool ReturnAddOn { get; set; }

        public string DocTypeCode { get; set; }

        public Dictionary<string, object[]> Conditions { get; set; }

        public long RecordCount { get; set; }

        public long RecordPosition { get; set; }

        public DateTime ServerDateTime { get; set; }

        public string NumberField { get; set; }
    }

    /// <summary>
    /// Fixes the add-on type to object for callers that need no add-on.
    /// </summary>
    public class DataTransferObject<TData> : DataTransferObject<TData, object>
    {
        public DataTransferObject()
        {
        }

        public DataTransferObject(TData data)
            : base(data)
        {
        }
    }
}
