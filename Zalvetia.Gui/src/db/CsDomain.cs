/*
 * Stores the current matrix id and sync group as named slots on the current AppDomain, so any code
 * in the process can read them without passing them along.
 */
using System;

namespace Zalvetia.Gui.db
{
    public static class CsDomain
    {
        private const string Current_matrixId = "Current_matrixId";
        private const string Current_SyncGroup = "Current_SyncGroup";
        private static void SetData(string key,object value)
        {
            AppDomain.CurrentDomain.SetData(key, value);
        }

        private static object GetData(string key)
        {
            return AppDomain.CurrentDomain.GetData(key);
        }

        public static void SetMatrixId(object value)
        {
            SetData(Current_matrixId, value);
        }

        public static int? GetMatrixId()
        {
            // "as int?" yields null when the slot is unset or holds anything other than a boxed
            // int, such as a long or a string passed to the object-typed setter.
            return GetData(Current_matrixId) as int?;
        }

        public static void SetSyncGroup(object value)
        {
            SetData(Current_SyncGroup, value);
        }

        public static int? GetSyncGroup()
        {
            return GetData(Current_SyncGroup) as int?;
        }
    }
}
