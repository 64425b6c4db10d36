// Stands in for the Android device behind Unity's Java bridge: the objects know their Java class; the device's answers are not written yet.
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
            this.className = className;
            constructorArgs = args ?? new object[0];
        }

        public void Call(string methodName, params object[] args) => throw new NotImplementedException();

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => throw new NotImplementedException();

        public void CallStatic(string methodName, params object[] args) => throw new NotImplementedException();

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => throw new NotImplementedException();

        public FieldType GetStatic<FieldType>(string fieldName) => throw new NotImplementedException();

        public void Dispose() => disposed = true;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
