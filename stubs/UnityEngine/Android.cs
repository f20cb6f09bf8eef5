// Device stand-in for the Android bridge: the studio's Java helper com.lanroro.libs.Utils and
// UnityPlayer.currentActivity. It prints messages, shares and rate requests; an alert stays open in
// Player.alerts until the host answers it (Player.Reply), as UnityPlayer.UnitySendMessage would on a phone.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string className;

		public AndroidJavaObject(string className) { this.className = className; }

		public T GetStatic<T>(string fieldName)
		{
			return (T)(object)new AndroidJavaObject(className + "." + fieldName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			CallStatic<object>(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			switch (methodName)
			{
			case "getLanguage":
				return (T)(object)(Application.systemLanguage == SystemLanguage.Chinese ? "zh" : Application.systemLanguage.ToString().Substring(0, 2).ToLowerInvariant());
			case "showAlert":
				Player.alerts.Add(new string[] { (string)args[0], (string)args[1], (string)args[2], (string)args[3], (string)args[4], (string)args[5] });
				Console.WriteLine("[alert] " + args[0] + " " + args[1] + " [0] " + args[2] + " [1] " + args[3]);
				break;
			case "showMessage":
				Console.WriteLine("[message] " + args[0] + " " + args[1] + " [" + args[2] + "]");
				break;
			case "Share":
				Console.WriteLine("[share] " + args[1]);
				break;
			default:
				Console.WriteLine("[device] " + methodName + "(" + string.Join(", ", Array.FindAll(args, a => !(a is AndroidJavaObject))) + ")");
				break;
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
