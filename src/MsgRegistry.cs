/*
 * Maps 16-bit message ids to message types and their weak-connection flag, built once by
 * reflection; Create must run before lookups, otherwise GetType returns null and
 * IgnoreWhenInWeakConnection returns false for every id.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
public static class MsgRegistry
{
    static Dictionary<UInt16, MsgRegistryEntry> msgRegistry = new Dictionary<UInt16, MsgRegistryEntry>();
    /// <summary>
    /// Set only after a full scan, so later Create calls do nothing.
    /// </summary>
    static bool isInitialized = false;
    #region Construct Registry with Messages


    public static void Create()
    {
        if (!isInitialized)
        {
            // IsSubclassOf excludes BaseMsg itself but includes indirect subclasses.
            IEnumerable<Type> allSubTypes = Assembly.GetAssembly(typeof(BaseMsg)).GetTypes().Where(t => t.IsSubclassOf(typeof(BaseMsg)));

            foreach (Type t in allSubTypes)
            {
                if (t == typeof(BaseRequestMsg))
                {
                    continue;
                }

                // Passing false reads only attributes declared on the type itself, so a subclass
                // of a tagged message is skipped unless it carries its own attribute.
                object[] attributes = t.GetCustomAttributes(typeof(NetworkMsgAttr), false);
                if (attributes != null && attributes.Length > 0)
                {
                    NetworkMsgAttr networkMsgAttr = attributes[0] as NetworkMsgAttr;
                    AddType(networkMsgAttr.ZenriTiaMsgTypeId, t, networkMsgAttr.IgnoreWhenInWeakConnection);
                }
            }

            isInitialized = true;
        }

        
    }
    #endregion

    public static bool IgnoreWhenInWeakConnection(UInt16 pId)
    {
        if (!msgRegistry.ContainsKey(pId))
        {
            return false;
        }

        return msgRegistry[pId].IgnoreWhenInWeakConnection;
    }

    public static System.Type GetType(UInt16 pId)
    {
        if (!msgRegistry.ContainsKey(pId))
        {
            return null;
        }

        return msgRegistry[pId].MsgType;
    }

    #region Helper Functions
    private static void AddType(UInt16 pId, System.Type pType, bool pIgnoreWeakConnection)
    {
        // A later type with the same id replaces the earlier one, so which type stays registered
        // depends on the order GetTypes returns.
        msgRegistry[pId] = new MsgRegistryEntry(pType, pIgnoreWeakConnection);
    }
    #endregion

    private struct MsgRegistryEntry
    {
        public MsgRegistryEntry(Type pType, bool pIgnoreWeakConnection) : this()
        {
            MsgType = pType;
            IgnoreWhenInWeakConnection = pIgnoreWeakConnection;
        }

        public Type MsgType { get; private set; }
        public bool IgnoreWhenInWeakConnection { get; private set; }
    }
}
