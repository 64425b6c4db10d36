// Stands in for Unity's Java bridge on the Android device: each object knows its Java class, and every call,
// static call and static field is answered by the device stand-in (AndroidDevice).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly object[] constructorArgs;
        internal bool disposed;

        public AndroidJavaObject(string className, params object[] args)
        {
            AndroidDevice.CheckClass(className);
            this.className = className;
            constructorArgs = args ?? new object[0];
        }

        public void Call(string methodName, params object[] args) => AndroidDevice.Call(this, methodName, args);

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)AndroidDevice.Call(this, methodName, args);

        public void CallStatic(string methodName, params object[] args) => AndroidDevice.Call(this, methodName, args);

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => (ReturnType)AndroidDevice.Call(this, methodName, args);

        public FieldType GetStatic<FieldType>(string fieldName) => (FieldType)AndroidDevice.GetStatic(className, fieldName);

        public void Dispose() => disposed = true;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
