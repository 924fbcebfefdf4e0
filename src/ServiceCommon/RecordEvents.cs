/*
 * Two EventArgs types with no data, and three handler delegates: two take those types, one takes
 * nothing.
 */
using System;

namespace TELVILIO.ServiceCommon
{
    public class DisplayArgs : EventArgs
    {
    }

    public class EmptyArgs : EventArgs
    {
    }

    public delegate void DisplayRecordHandler(DisplayArgs args);

    public delegate void EmptyRecordHandler(EmptyArgs args);

    public delegate void DataFilterHandler();
}
