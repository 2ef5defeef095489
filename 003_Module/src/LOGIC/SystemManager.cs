/*
 * Holds the running systems in a list on a singleton component and gives static calls to start,
 * stop, tick and find them. Starting creates an instance, either with new T() or with Activator,
 * appends it to the list, then calls start. Stopping removes it from the list, then calls stop.
 * Lookups compare exact runtime types, so at most one instance of each type runs, and a subclass
 * does not match its base type. CustomUpdate, called each frame from LogicRoot.Update, calls
 * update on the systems in the order they were started.
 */
using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;

namespace LOGIC
{
    public class SystemManager : U3DSingleton<SystemManager>
    {
        /// <summary>
        /// Append-only for starts and removal for stops, so list order always matches start order.
        /// </summary>
        protected List<ISystem> mSystemList = new List<ISystem>();

        /// <summary>
        /// Throws ArgumentException if the exact type is already running. Otherwise the new system
        /// is added to the list before start runs, so FindSystem already sees it during start.
        /// </summary>
        public static ISystem StartSystem<T>() where T : class, ISystem, new() 
	    {
		    ISystem system = FindSystem<T>();
            if (system != null)
            {
                throw new System.ArgumentException("StartSystem Exception : [" + typeof(T) + "] have exist!");
            }
            Debug.Log("StartSystem : [" + typeof(T) + "] !");
            system = new T();
            U3DSingleton<SystemManager>.Instance.mSystemList.Add(system);
		    system.start();
		    return system;
	    }
        /// <summary>
        /// Same rules as the generic overload, for a type known only at runtime, as StateModule
        /// uses.
        /// </summary>
        public static ISystem StartSystem(System.Type systemType)
        {
            if (FindSystem(systemType) != null)
            {
                throw new System.ArgumentException("StartSystem Exception : [" + systemType + "] have exist!");
            }
            Debug.Log("StartSystem : [" + systemType + "] !");
            // Activator needs a public parameterless constructor. The cast throws if the type does
            // not implement ISystem, and a null type throws before anything is added.
            var system = (ISystem)(System.Activator.CreateInstance(systemType));
            U3DSingleton<SystemManager>.Instance.mSystemList.Add(system);
            system.start();
            return system;
        }

        /// <summary>
        /// Throws ArgumentException if no system of this exact type is running.
        /// </summary>
        public static void StopSystem<T>() where T : class, ISystem
        {
            ISystem system = FindSystem<T>();
            if (system == null)
            {
                throw new System.ArgumentException("StopSystem Exception : [" + typeof(T) + "] 未创建！");
            }
            Debug.Log("StopSystem : [" + typeof(T) + "] !");
            // The system leaves the list before stop is called, so it is gone even if stop throws.
            U3DSingleton<SystemManager>.Instance.mSystemList.Remove(system);
            system.stop();
        }
        /// <summary>
        /// Runtime-type counterpart of StopSystem&lt;T&gt;, with the same remove-then-stop order.
        /// </summary>
        public static void StopSystem(System.Type systemType)
        {
            ISystem system = FindSystem(systemType);
            if (system == null)
            {
                throw new System.ArgumentException("StartSystem Exception : [" + systemType + "] not exist!");
            }
            Debug.Log("StopSystem : [" + systemType + "] !");
            U3DSingleton<SystemManager>.Instance.mSystemList.Remove(system);
            system.stop();
        }


        public static void CustomUpdate()
        {
            // Count is read again on every pass. A system started during update is appended and
            // updated in the same frame. If one is stopped, the next element shifts down and is
            // not updated this frame.
            for (int i = 0; i < U3DSingleton<SystemManager>.Instance.mSystemList.Count; i++)
            {
                U3DSingleton<SystemManager>.Instance.mSystemList[i].update();
            }
        }

        /// <summary>
        /// Linear scan returning the first exact type match, or null when there is none; starting
        /// and stopping both depend on it.
        /// </summary>
        protected static ISystem FindSystem<T>() where T : class, ISystem
        {
            for (int i = 0; i < U3DSingleton<SystemManager>.Instance.mSystemList.Count; i++)
            {
                if (U3DSingleton<SystemManager>.Instance.mSystemList[i].GetType() == typeof(T))
                {
                    return U3DSingleton<SystemManager>.Instance.mSystemList[i];
                }
            }
            return null;
        }

        protected static ISystem FindSystem(System.Type systemType)
        {
            for (int i = 0; i < U3DSingleton<SystemManager>.Instance.mSystemList.Count; i++)
            {
                if (U3DSingleton<SystemManager>.Instance.mSystemList[i].GetType() == systemType)
                {
                    return U3DSingleton<SystemManager>.Instance.mSystemList[i];
                }
            }
            return null;
        }

    }

}
