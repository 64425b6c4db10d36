namespace Branevia.Utilities
{
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Starts coroutines either on a given owner or on a throwaway proxy GameObject that removes
    /// itself when the work ends.
    /// </summary>
    public class CoroutineTools
    {
        public delegate IEnumerator CoroutineDelegate();

        /// <summary>
        /// Used to force methods as being a coroutine.
        /// </summary>
        public static Coroutine Invoke(CoroutineDelegate p_coroutine)
        {
            // Each call creates its own proxy object. It lives only until this coroutine finishes.
            CoroutineProxy proxy = GetProxy();
            Coroutine cor = proxy.StartCoroutine(p_coroutine());
            // The proxy waits on the returned Coroutine, so the object outlives the work before
            // being destroyed.
            proxy.ExecuteAndDestroyMe(cor);
            return cor;
        }

        /// <summary>
        /// Used for creating methods that will be called after a certain amount of time. Needs no external call.
        /// </summary>
        public static Coroutine InvokeLater(float p_time, Action p_command)
        {
            return InvokeLater(new WaitForSeconds(p_time), p_command);
        }

        /// <summary>
        /// Used for creating methods that will be called after a certain amount of time. Needs no external call.
        /// </summary>
        /// <param name="p_owner">Mono behaviour that the Coroutine will be attached to.</param>
        public static Coroutine InvokeLater(MonoBehaviour p_owner, float p_time, Action p_command)
        {
            // Runs on p_owner, so deactivating or destroying the owner stops the command from ever
            // firing.
            return p_owner.StartCoroutine(InvokeLaterRoutine(new WaitForSeconds(p_time), p_command));
        }

        /// <summary>
        /// Used for creating methods that will be called after a certain amount of time. Needs no external call.
        /// </summary>
        /// <param name="p_yieldInstruction">Type of YieldInstruction</param>
        public static Coroutine InvokeLater(YieldInstruction p_yieldInstruction, Action p_command)
        {
            CoroutineProxy proxy = GetProxy();
            // Goes through the owner overload so the proxy hosts the wait. The proxy then cleans
            // itself up afterwards.
            Coroutine cor = InvokeLater(proxy, p_yieldInstruction, p_command);
            proxy.ExecuteAndDestroyMe(cor);
            return cor;
        }

        /// <summary>
        /// Used for creating methods that will be called after a certain amount of time. Needs no external call.
        /// </summary>
        /// <param name="p_owner">MonoBehaviour that the Coroutine will be attached to.</param>
        public static Coroutine InvokeLater(MonoBehaviour p_owner, YieldInstruction p_yieldInstruction, Action p_command)
        {
            return p_owner.StartCoroutine(InvokeLaterRoutine(p_yieldInstruction, p_command));
        }

        private static IEnumerator InvokeLaterRoutine(YieldInstruction p_yieldInstruction, Action p_command)
        {
            // The command runs exactly once, after the yield. A null command throws at this point
            // rather than at start.
            yield return p_yieldInstruction;
            p_command();
        }

        private static CoroutineProxy GetProxy()
        {
            GameObject go = new GameObject("__CoroutineTools proxy object");
            CoroutineProxy proxy = go.AddComponent<CoroutineProxy>();
            return proxy;
        }

        private class CoroutineProxy : MonoBehaviour
        {
            public void ExecuteAndDestroyMe(Coroutine p_coroutine)
            {
                StartCoroutine(ExecuteAndDestroyMeRoutine(p_coroutine));
            }

            private IEnumerator ExecuteAndDestroyMeRoutine(Coroutine p_coroutine)
            {
                // Yielding on another Coroutine resumes only after that coroutine has completed.
                yield return p_coroutine;
                Destroy(gameObject);
            }
        }
    }
}
