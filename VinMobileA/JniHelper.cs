/*
 * Reads static int fields and int arrays of Java classes through Xamarin.Android's JNIEnv, and
 * calls Java methods by name. Dotted class names are turned into JNI slash form before lookup.
 * ClassWrapper holds one resolved class handle and builds JNI method descriptors from type names.
 * ObjectWrapper pairs an object handle with a ClassWrapper, gets method IDs from it and converts
 * managed arguments with CreateParameters. Static calls on a ClassWrapper return a new
 * ObjectWrapper for the returned object.
 */
using System;
using System.Text;

using Android.Runtime;

using Java.Net;

namespace VinMobileA
{
    /// <summary>
    /// One-off lookups that resolve the class again on every call. ClassWrapper below keeps the
    /// handle for repeated access.
    /// </summary>
    public static class JniHelper
    {
        public static int GetStaticInt(string aClass, string aField)
        {
            // JNI expects slash-separated names, so "android.os.Build" becomes "android/os/Build".
            aClass = aClass.Replace(".", "/");
            IntPtr clazz = JNIEnv.FindClass(aClass);
            // "I" is the JNI descriptor for a Java int field.
            IntPtr field = JNIEnv.GetStaticFieldID(clazz, aField, "I");
            int value = JNIEnv.GetStaticIntField(clazz, field);
            return value;
        }

        public static int[] GetStaticIntArray(string aClass, string aField)
        {
            aClass = aClass.Replace(".", "/");
            IntPtr clazz = JNIEnv.FindClass(aClass);
            // "[I" describes int[]. GetArray copies the Java array into a new managed int[].
            IntPtr field = JNIEnv.GetStaticFieldID(clazz, aField, "[I");
            IntPtr objRef = JNIEnv.GetStaticObjectField(clazz, field);

            int[] result = JNIEnv.GetArray<int>(objRef);
            return result;
        }
    }

    /// <summary>
    /// Resolves a Java class once in the constructor and reuses that handle for field reads,
    /// method-ID lookups and static calls. ObjectWrapper depends on it to find instance methods.
    /// </summary>
    public class ClassWrapper
    {
        private readonly string className;
        private readonly IntPtr classPointer;

        public ClassWrapper(string aClassName)
        {
            aClassName = aClassName.Replace(".", "/");
            // Name keeps the slash form, not the dotted name that was passed in.
            className = aClassName;
            classPointer = JNIEnv.FindClass(aClassName);
        }

        public IntPtr ClassPointer
        {
            get
            {
                return classPointer;
            }
        }

        public string Name
        {
            get
            {
                return className;
            }
        }

        public int GetStaticInt(string aField)
        {
            IntPtr field = JNIEnv.GetStaticFieldID(classPointer, aField, "I");
            int result = JNIEnv.GetStaticIntField(classPointer, field);

            return result;
        }

        public int[] GetStaticIntArray(string aField)
        {
            IntPtr field = JNIEnv.GetStaticFieldID(classPointer, aField, "[I");
            IntPtr value = JNIEnv.GetStaticObjectField(classPointer, field);

            int[] values = JNIEnv.GetArray<int>(value);
            return values;
        }

        public ObjectWrapper CallStaticMethod(string aMethodName, string aReturnType)
        {
            string returnType = aReturnType.Replace(".", "/");

            // Builds the descriptor for a no-argument static method that returns an object. For
            // example, return type "java.lang.String" gives "()Ljava/lang/String;".
            string methodSignature = "()L" + returnType + ";";

            IntPtr method = JNIEnv.GetStaticMethodID(classPointer, aMethodName, methodSignature);

            IntPtr instance = JNIEnv.CallStaticObjectMethod(classPointer, method);

            // The returned handle is wrapped with a new ClassWrapper for the declared return type,
            // which looks that class up again.
            return new ObjectWrapper(returnType, instance);
        }

        public ObjectWrapper CallStaticMethod(string aMethodName, string aReturnType, params object[] aParameters)
        {
            string returnType = aReturnType.Replace(".", "/");

            string methodSignature = "()L" + returnType + ";";

            // The arguments are converted to JValues, in order, by ObjectWrapper.CreateParameters.
            JValue[] methodParameters = ObjectWrapper.CreateParameters(aParameters);

            IntPtr method = JNIEnv.GetStaticMethodID(classPointer, aMethodName, methodSignature);

            IntPtr instance = JNIEnv.CallStaticObjectMethod(classPointer, method, methodParameters);

            return new ObjectWrapper(returnType, instance);
        }

        /// <summary>
        /// Reads an int instance field. aHandle must refer to an instance of this class or one of
        /// its subclasses.
        /// </summary>
        public int GetIntField(IntPtr aHandle, string aField)
        {
            IntPtr field = JNIEnv.GetFieldID(classPointer, aField, "I");
            int result = JNIEnv.GetIntField(aHandle, field);

            return result;
        }

        public int GetIntProperty(IntPtr aHandle, string aProperty)
        {
            // Calls the Java getter named "get" plus aProperty, so "Width" resolves getWidth with
            // descriptor "()I".
            IntPtr method = JNIEnv.GetMethodID(classPointer, "get" + aProperty, "()I");
            int result = JNIEnv.CallIntMethod(aHandle, method);

            return result;
        }

        public IntPtr GetVoidMethodPointer(string aMethodName, string[] aParameterTypes)
        {
            StringBuilder methodBuilder = new StringBuilder();
            methodBuilder.Append("(");
            if (aParameterTypes != null)
            {
                for (int i = 0; i < aParameterTypes.Length; i++)
                {
                    if ("int".Equals(aParameterTypes[i]))
                    {
                        methodBuilder.Append("I");
                    }
                    else
                    {
                        string parameterType = aParameterTypes[i].Replace(".", "/");
                        methodBuilder.Append("L");
                        methodBuilder.Append(parameterType);
                        methodBuilder.Append(";");
                    }
                }
            }
            methodBuilder.Append(")V");
            string methodSignature = methodBuilder.ToString();
            IntPtr method = JNIEnv.GetMethodID(classPointer, aMethodName, methodSignature);

            return method;
        }

        /// <summary>
        /// Builds descriptors the same way as GetVoidMethodPointer but ends with Z for a boolean
        /// return, so null types give "()Z".
        /// </summary>
        public IntPtr GetBooleanMethodPointer(string aMethodName, string[] aParameterTypes)
        {
            StringBuilder methodBuilder = new StringBuilder();
            methodBuilder.Append("(");
            if (aParameterTypes != null)
            {
                for (int i = 0; i < aParameterTypes.Length; i++)
                {
                    if ("int".Equals(aParameterTypes[i]))
                    {
                        methodBuilder.Append("I");
                    }
                    else
                    {
                        string parameterType = aParameterTypes[i].Replace(".", "/");
                        methodBuilder.Append("L");
                        methodBuilder.Append(parameterType);
                        methodBuilder.Append(";");
                    }
                }
            }
            methodBuilder.Append(")Z");
            string methodSignature = methodBuilder.ToString();
            IntPtr method = JNIEnv.GetMethodID(classPointer, aMethodName, methodSignature);

            return method;
        }
    }

    /// <summary>
    /// Pairs a Java object handle with the ClassWrapper used to find its methods. Each call looks
    /// up the method ID again by name.
    /// </summary>
    public class ObjectWrapper
    {
        private readonly ClassWrapper classWrapper;
        private readonly IntPtr objectPointer;

        /// <summary>
        /// Resolves aType through a new ClassWrapper, so either dotted or slashed names work.
        /// </summary>
        public ObjectWrapper(string aType, IntPtr aPointer)
        {
            classWrapper = new ClassWrapper(aType);
            objectPointer = aPointer;
        }

        public ObjectWrapper(ClassWrapper aWrapper, IntPtr aPointer)
        {
            classWrapper = aWrapper;
            objectPointer = aPointer;
        }

        public void CallVoidMethod(string aMethodName)
        {
            // A null type list gives the "()V" descriptor.
            IntPtr method = classWrapper.GetVoidMethodPointer(aMethodName, null);
            JNIEnv.CallVoidMethod(objectPointer, method);
        }

        public bool CallBoolMethod(string aMethodName)
        {
            IntPtr method = classWrapper.GetBooleanMethodPointer(aMethodName, null);
            bool result = JNIEnv.CallBooleanMethod(objectPointer, method);

            return result;
        }

        /// <summary>
        /// aParameterTypes builds the descriptor and aParameters supplies the values, so both must
        /// have the same count and order.
        /// </summary>
        public void CallVoidMethod(string aMethodName, string[] aParameterTypes, params object[] aParameters)
        {
            IntPtr method = classWrapper.GetVoidMethodPointer(aMethodName, aParameterTypes);

            JValue[] nativeParams = CreateParameters(aParameters);
            JNIEnv.CallVoidMethod(objectPointer, method, nativeParams);
        }

        public bool CallBoolMethod(string aMethodName, string[] aParameterTypes, params object[] aParameters)
        {
            IntPtr method = classWrapper.GetBooleanMethodPointer(aMethodName, aParameterTypes);

            JValue[] nativeParams = CreateParameters(aParameters);
            bool result = JNIEnv.CallBooleanMethod(objectPointer, method, nativeParams);

            return result;
        }

        /// <summary>
        /// Maps strings to new Java.Lang.String objects, ints to int JValues and IJavaObject values
        /// to object references, checking for string first. A value of any other type, including
        /// null, leaves a default JValue in that slot.
        /// </summary>
        public static JValue[] CreateParameters(object[] aParameters)
        {
            JValue[] jValues = new JValue[aParameters.Length];

            for (int i = 0; i < aParameters.Length; i++)
            {
                if (aParameters[i] is string)
                {
                    Java.Lang.String s = new Java.Lang.String((string)aParameters[i]);
                    jValues[i] = new JValue(s);
                }
                else if (aParameters[i] is int)
                {
                    int val = (int)aParameters[i];
                    jValues[i] = new JValue(val);
                }
                else if (aParameters[i] is IJavaObject)
                {
                    IJavaObject val = (IJavaObject)aParameters[i];
                    jValues[i] = new JValue(val);
                }
            }
            return jValues;
        }
    }
}
