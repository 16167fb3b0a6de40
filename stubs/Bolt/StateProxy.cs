// Stand-in for Bolt's generated state classes (Photon Bolt): a state interface with no class of its own gets a runtime implementation whose properties keep values and fire callbacks on change.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Bolt
{
    public class StateProxy : DispatchProxy
    {
        class Inner : NetworkState
        {
            public void Fire(string path) { OnChanged(path); }
        }

        readonly Inner m_Inner = new Inner();
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        internal static object Create(Type stateInterface)
        {
            return DispatchProxy.Create(stateInterface, typeof(StateProxy));
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.DeclaringType == typeof(IState))
            {
                return typeof(NetworkState).GetMethod(method.Name, Array.ConvertAll(method.GetParameters(), p => p.ParameterType)).Invoke(m_Inner, args);
            }
            if (method.Name.StartsWith("get_"))
            {
                string name = method.Name.Substring(4);
                object value;
                if (!m_Values.TryGetValue(name, out value))
                {
                    value = Default(method.ReturnType, name);
                    m_Values[name] = value;
                }
                return value;
            }
            if (method.Name.StartsWith("set_"))
            {
                string name = method.Name.Substring(4);
                object old;
                m_Values.TryGetValue(name, out old);
                if (old == null ? args[0] != null : !old.Equals(args[0]))
                {
                    // The new value stays only in this object, while Bolt also sends state changes
                    // from the owner to the other peers.
                    m_Values[name] = args[0];
                    m_Inner.Fire(name);
                }
                else m_Values[name] = args[0];
                return null;
            }
            throw new NotSupportedException("Bolt state: " + method.Name);
        }

        object Default(Type type, string name)
        {
            if (type == typeof(NetworkTransform)) return new NetworkTransform();
            if (typeof(NetworkObject).IsAssignableFrom(type))
            {
                NetworkObject child = (NetworkObject)Activator.CreateInstance(type);
                child.m_Root = m_Inner;
                child.m_Path = name;
                return child;
            }
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
