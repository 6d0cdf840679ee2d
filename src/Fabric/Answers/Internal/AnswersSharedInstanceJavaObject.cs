/*
 * Holds the Java Answers singleton obtained through Unity's Android bridge and forwards log calls
 * to it. Log invokes the Java method named by the caller, passing the Java object wrapped by the
 * event instance.
 */
using UnityEngine;

namespace Fabric.Answers.Internal
{
	internal class AnswersSharedInstanceJavaObject
	{
		private AndroidJavaObject javaObject;

		public AnswersSharedInstanceJavaObject()
		{
			AndroidJavaClass answersClass = new AndroidJavaClass("com.crashlytics.android.answers.Answers");
			// Calls the static getInstance method with no arguments to fetch the shared instance
			// once per wrapper.
			javaObject = answersClass.CallStatic<AndroidJavaObject>("getInstance", new object[0]);
		}

		public void Log(string methodName, AnswersEventInstanceJavaObject eventInstance)
		{
			// The Java method is chosen at run time by name, so methodName must match a method on
			// the Java instance that takes the event object.
			javaObject.Call(methodName, (object)eventInstance.javaObject);
		}
	}
}
