/*
 * Pool contract: take an instance, return it, and read the original.
 */
using UnityEngine;
using DG.Tweening;

namespace SolroTix
{
    public interface IObjectPool<T>
    {
        T GetInstance();
        void ReturnInstance(T instance);
        T GetOriginal { get; }
    }
}
