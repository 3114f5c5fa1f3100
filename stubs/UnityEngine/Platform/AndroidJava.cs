// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable, AndroidJavaException): a plain device stand-in; no Java is called, calls do nothing and typed calls return default (null), except that a started java.lang.Thread runs its runnable and Alipay's PayTask answers every payment unpaid.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        readonly object[] args;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            this.args = args ?? new object[0];
        }

        public void Call(string methodName, params object[] args)
        {
            if (className == "java.lang.Thread" && methodName == "start" && this.args.Length > 0 && this.args[0] is AndroidJavaRunnable run) run();
        }

        // PayTask.pay: resultStatus 4000 is Alipay's "order payment failed".
        public T Call<T>(string methodName, params object[] args) =>
            className == "com.alipay.sdk.app.PayTask" && methodName == "pay" && typeof(T) == typeof(string)
                ? (T)(object)"resultStatus={4000};memo={};result={}" : default;

        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public T Get<T>(string fieldName) => default;
        public T GetStatic<T>(string fieldName) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
