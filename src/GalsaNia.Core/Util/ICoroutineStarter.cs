using System.Collections;
using UnityEngine;

namespace GalsaNia.Core.Util
{
    /// <summary>
    /// Runs coroutines for objects that are not behaviours themselves (the bootstrap does it for the services).
    /// </summary>
    public interface ICoroutineStarter
    {
        Coroutine StartCoroutine(IEnumerator coroutine);

        void StopCoroutine(IEnumerator coroutine);

        void StopCoroutine(Coroutine coroutine);
    }
}
