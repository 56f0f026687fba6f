// Stand-in for the IAsyncResult that XNA's Microsoft.Xna.Framework.GamerServices.Guide returned
// from its Begin* calls. Here every call is already completed when Begin* returns.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal sealed class GuideAsyncResult : IAsyncResult
    {
        internal enum EKind
        {
            MessageBox,
            KeyboardInput,
            StorageDeviceSelector
        }

        private readonly EKind m_eKind;
        private readonly object m_Result;
        private readonly object m_State;
        private ManualResetEvent m_WaitHandle;

        private GuideAsyncResult(EKind a_eKind, object a_Result, object a_State)
        {
            m_eKind = a_eKind;
            m_Result = a_Result;
            m_State = a_State;
        }

        public object AsyncState
        {
            get { return m_State; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (m_WaitHandle == null)
                {
                    m_WaitHandle = new ManualResetEvent(true);
                }
                return m_WaitHandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        /// <summary>
        /// Makes a completed result and runs the callback, when there is one, before returning.
        /// </summary>
        internal static IAsyncResult Complete(EKind a_eKind, object a_Result, AsyncCallback a_Callback, object a_State)
        {
            GuideAsyncResult result = new GuideAsyncResult(a_eKind, a_Result, a_State);
            if (a_Callback != null)
            {
                a_Callback(result);
            }
            return result;
        }

        /// <summary>
        /// Answer of a result given by the Begin* call of the same kind.
        /// </summary>
        internal static object End(IAsyncResult a_Result, EKind a_eKind)
        {
            if (a_Result == null)
            {
                throw new ArgumentNullException("a_Result");
            }

            GuideAsyncResult result = a_Result as GuideAsyncResult;
            if (result == null || result.m_eKind != a_eKind)
            {
                throw new ArgumentException("This IAsyncResult was not returned by the matching Guide.Begin call.", "a_Result");
            }
            return result.m_Result;
        }
    }
}
