/*
 * Stand-in for the IDE's automation objects (part of the VisualStudioHost stand-in, not the real
 * IDE). The add-in sees every host object through the EnvDTE and command-bar interfaces. Rather
 * than implementing the hundreds of members of those interfaces, each host object is handed out
 * as a transparent proxy that can be cast to the interfaces it plays; a call is answered by the
 * host object's public member of the same name (a property's get_/set_ accessor, an indexer's
 * get_Item). An interface member the host object lacks is one the add-in never calls, and throws
 * NotImplementedException.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudioHost
{
	public class Automation : RealProxy, IRemotingTypeInfo
	{
		object m_target;
		Type[] m_plays;

		Automation(object target, Type[] plays) : base(typeof(MarshalByRefObject))
		{
			m_target = target;
			m_plays = plays;
		}

		/// <summary>The proxy through which the add-in sees target, castable to each type in plays.</summary>
		public static object Wrap(object target, params Type[] plays)
		{
			return new Automation(target, plays).GetTransparentProxy();
		}

		/// <summary>The host object behind a proxy made by Wrap, or the object itself.</summary>
		public static object Unwrap(object o)
		{
			if (o != null && RemotingServices.IsTransparentProxy(o)) {
				Automation a = RemotingServices.GetRealProxy(o) as Automation;
				if (a != null) {
					return a.m_target;
				}
			}
			return o;
		}

		public string TypeName
		{
			get { return m_target.GetType().FullName; }
			set { }
		}

		public bool CanCastTo(Type fromType, object o)
		{
			foreach (Type t in m_plays) {
				if (fromType.IsAssignableFrom(t)) {
					return true;
				}
			}
			return fromType == typeof(object);
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			object[] args = call.Args;
			MethodInfo method = null;
			foreach (MethodInfo m in m_target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
				if (m.Name == call.MethodName && m.GetParameters().Length == args.Length) {
					method = m;
				}
			}
			if (method == null) {
				return new ReturnMessage(new NotImplementedException(call.MethodBase.DeclaringType.Name + "." + call.MethodName + " is not played by the host stand-in"), call);
			}
			try {
				object result = method.Invoke(m_target, args);
				return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
			}
			catch (TargetInvocationException ex) {
				return new ReturnMessage(ex.InnerException, call);
			}
		}
	}
}
