// Stand-in for UnityEngine's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI, jvalue): there is no Android device here, so objects can't be made and JNI calls return defaults.
using System;
#pragma warning disable CS8981

namespace UnityEngine
{
    public struct jvalue { }

    public class AndroidJavaObject
    {
        /// <summary>
        /// This constructor, Call, GetStatic and GetRawClass always throw here; on an Android
        /// device Unity creates and calls the Java object.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) => throw NoJava();
        public T Call<T>(string methodName, params object[] args) => throw NoJava();
        public T GetStatic<T>(string fieldName) => throw NoJava();
        public IntPtr GetRawClass() => throw NoJava();
        internal static Exception NoJava() => new PlatformNotSupportedException("AndroidJavaObject: Java is only available on an Android device");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static IntPtr GetObjectClass(IntPtr obj) => IntPtr.Zero;
        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => IntPtr.Zero;
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => IntPtr.Zero;
        public static string GetStringUTFChars(IntPtr str) => null;
        public static void DeleteLocalRef(IntPtr obj) { }
    }
}
