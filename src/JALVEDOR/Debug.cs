#region

#define JALVEDOR_DEBUG       //comment this in release builds

using System;
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;
#endregion

namespace JALVEDOR
{
    /// <summary>
    /// Calls to these methods stay only when the calling file defines JALVEDOR_DEBUG or
    /// JALVEDOR_RELEASE; otherwise the compiler drops the call and never evaluates its arguments.
    /// The #define above affects this file alone.
    /// </summary>
    public static class Debug
    {
        [Conditional("JALVEDOR_DEBUG"), Conditional("JALVEDOR_RELEASE")]
        static public void Fail(string p_msg = null)
        {
        }

        [Conditional("JALVEDOR_RELEASE"), Conditional("JALVEDOR_DEBUG")]
        static public void MethodNotImplemented()
        {
            // Frame 1 is the caller of this method, not this method itself.
            StackFrame sf = new StackFrame(1);
            System.Reflection.MethodBase sfMethodBase = sf.GetMethod();
            string className = sfMethodBase.DeclaringType + "." + sfMethodBase.Name;
        }

        [Conditional("JALVEDOR_DEBUG"), Conditional("JALVEDOR_RELEASE")]
        static public void Assert(bool p_exp, string p_msg = null, UnityEngine.Object pContext = null)
        {
        }

        [Conditional("JALVEDOR_RELEASE"), Conditional("JALVEDOR_DEBUG")]
        static public void Warn(bool p_exp, string p_msg = null)
        {
        }

        //
        // Summary:
        //     Logs a message to the Unity Console.
        //
        // Parameters:
        //   message:
        //     String or object to be converted to string representation for display.
        [Conditional("JALVEDOR_DEBUG")]
        static public void Log(object pMessage)
        {
            // Log carries only JALVEDOR_DEBUG, so a build defining just JALVEDOR_RELEASE drops
            // plain logs but keeps warnings, errors and exceptions.
            UnityEngine.Debug.Log(pMessage);
        }

        //
        // Summary:
        //     Logs a message to the Unity Console.
        //
        // Parameters:
        //   message:
        //     String or object to be converted to string representation for display.
        //
        //   context:
        //     Object to which the message applies.
        [Conditional("JALVEDOR_DEBUG")]
        static public void Log(object pMessage, UnityEngine.Object pContext)
        {
            UnityEngine.Debug.Log(pMessage, pContext);
        }

        [Conditional("JALVEDOR_RELEASE"), Conditional("JALVEDOR_DEBUG")]
        static public void LogWarning(object pMessage)
        {
            UnityEngine.Debug.LogWarning(pMessage);
        }

        [Conditional("JALVEDOR_DEBUG"), Conditional("JALVEDOR_RELEASE")]
        static public void LogWarning(object pMessage, UnityEngine.Object pContext)
        {
            UnityEngine.Debug.LogWarning(pMessage, pContext);
        }

        [Conditional("JALVEDOR_RELEASE"), Conditional("JALVEDOR_DEBUG")]
        static public void LogError(object pMessage)
        {
            UnityEngine.Debug.LogError(pMessage);
        }

        [Conditional("JALVEDOR_DEBUG"), Conditional("JALVEDOR_RELEASE")]
        static public  void LogError (object pMessage, UnityEngine.Object pContext)
        {
            UnityEngine.Debug.LogError(pMessage, pContext);
        }

        [Conditional("JALVEDOR_RELEASE"), Conditional("JALVEDOR_DEBUG")]
        static public void LogException(System.Exception pException)
        {
            // The exception is only logged, not rethrown, so the caller carries on after this
            // call.
            UnityEngine.Debug.LogException(pException);
        }

        [Conditional("JALVEDOR_RELEASE"), Conditional("JALVEDOR_DEBUG")]
        static public void LogException(System.Exception pException, UnityEngine.Object pContext)
        {
            UnityEngine.Debug.LogException(pException, pContext);
        }


    }
}
