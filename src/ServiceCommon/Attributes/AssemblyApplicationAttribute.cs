/*
 * Attribute allowed only on assemblies that stores an application code. Program applies it with
 * "UTADMIN".
 */
using System;

namespace TELVILIO.ServiceCommon.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyApplicationAttribute : Attribute
    {
        public AssemblyApplicationAttribute(string appCode)
        {
            AppCode = appCode;
        }

        public string AppCode { get; private set; }
    }
}
