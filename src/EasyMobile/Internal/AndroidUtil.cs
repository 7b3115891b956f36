using UnityEngine;

namespace EasyMobile.Internal
{
    internal static class AndroidUtil
    {
        /// <summary>
        /// AndroidJavaClass reaches className itself, with no instance built, to call the static
        /// method; it is disposed after the call.
        /// </summary>
        internal static void CallJavaStaticMethod(string className, string method, params object[] args)
        {
            using (var cls = new AndroidJavaClass(className))
            {
                cls.CallStatic(method, args);
            }
        }

        /// <summary>
        /// Same as above, returning the static method's result as T.
        /// </summary>
        internal static T CallJavaStaticMethod<T>(string className, string method, params object[] args)
        {
            using (var cls = new AndroidJavaClass(className))
            {
                return cls.CallStatic<T>(method, args);
            }
        }
    }
}
