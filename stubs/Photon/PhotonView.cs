// Stand-in for Photon PUN 2 (Photon.Pun): PhotonView, the [PunRPC] mark and RPC targets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer
    }

    public class PhotonView : MonoBehaviour
    {
        public Player Owner { get; internal set; }
        public int ViewID { get; set; }
        public bool IsMine => Owner != null && Owner.IsLocal;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogError($"RPC '{methodName}' not sent: RPCs can only be sent in rooms.");
                return;
            }
            // The only client is this one, and it is also the master client.
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered)
                return;
            parameters = parameters ?? new object[0];

            // All remaining targets, the ViaServer ones included, run at once here, while PUN runs
            // an AllViaServer or AllBufferedViaServer call locally only when the server sends it
            // back.
            int called = 0;
            foreach (var component in gameObject.GetComponents<MonoBehaviour>())
                foreach (var method in RpcMethods(component.GetType(), methodName))
                {
                    if (!Fits(method, parameters))
                        continue;
                    called++;
                    try
                    {
                        method.Invoke(component, parameters);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            if (called == 0)
                Debug.LogError($"PhotonView with ID {ViewID} has no method \"{methodName}\" marked with [PunRPC] that takes ({string.Join(", ", parameters.Select(p => p?.GetType().Name ?? "null"))}).");
        }

        // Methods of this name marked [PunRPC], private ones of base classes included, each once.
        static IEnumerable<MethodInfo> RpcMethods(Type type, string name)
        {
            var seen = new HashSet<RuntimeMethodHandle>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && seen.Add(m.GetBaseDefinition().MethodHandle))
                        yield return m;
        }

        static bool Fits(MethodInfo method, object[] args)
        {
            var ps = method.GetParameters();
            // A method whose last parameter is PUN's PhotonMessageInfo never fits here, though PUN
            // fills that parameter in itself.
            if (ps.Length != args.Length)
                return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                    return false;
            return true;
        }
    }
}
