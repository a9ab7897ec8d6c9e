/*
 * Intercepts calls made through a remoting transparent proxy. Each call runs on the wrapped target
 * first. If the result is a string, the StringFilter attribute on the called method chooses how
 * FilterHandler rewrites that string. Any other result, including null, is passed back unchanged.
 */
using System;
using System.Web;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Reflection;
namespace Spaces
{
	public class FilterRealProxy : RealProxy
	{
		private MarshalByRefObject target;
		public FilterRealProxy(MarshalByRefObject target)
			: base(target.GetType())
		{
			this.target = target;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage callMsg = msg as IMethodCallMessage;
			IMethodReturnMessage returnMsg = RemotingServices.ExecuteMessage(target, callMsg);
			if (IsMatchType(returnMsg.ReturnValue))
			{
				string newReturnValue = Filter(returnMsg.ReturnValue.ToString(), returnMsg.MethodName);
				// The new return message is built with no out arguments, so only the filtered
				// return value reaches the caller.
				return new ReturnMessage(newReturnValue, null, 0, null, callMsg);
			}
			else
			{
				return returnMsg;
			}
		}

		/// <summary>
		/// The method is found by name on the target's type. Only the first StringFilter found is
		/// applied; a method without one returns its text unchanged.
		/// </summary>
		protected string Filter(string ReturnValue, string MethodName)
		{
			MethodInfo mi = target.GetType().GetMethod(MethodName);
			object[] customAttributes = mi.GetCustomAttributes(typeof(StringFilter), true);
			foreach (object at in customAttributes)
			{
				return FilterHandler.Process(((StringFilter)at).FilterType, ReturnValue);
			}
			return ReturnValue;
		}

		protected bool IsMatchType(object obj)
		{
			return (obj is string);
		}
	}
}
