/*
 * Read contract covering all rows, a lookup by key, first and last, and next or previous relative
 * to a given key value. The generic form adds no members.
 */
using System.Collections;

namespace TELVILIO.ServiceCommon
{
    public interface IServiceAccess
    {
        IList GetAll();

        IStaticModalBase GetByKey(object pkvalue);

        IStaticModalBase GetFirst();

        IStaticModalBase GetLast();

        IStaticModalBase GetNext(object lastkeyvalue);

        IStaticModalBase GetPrevious(object lastkeyvalue);
    }

    public interface IServiceAccess<T> : IServiceAccess
    {
    }
}
