/*
 * Contract with a single Init method for objects kept in a pool.
 */
using UnityEngine;
using DG.Tweening;

namespace SolroTix
{
    /// <summary>
    /// オブジェクトプールの優先に必要。始めのインスタンス生成間で有効呼び出し
    /// </summary>
    public interface IPoolObject
    {
        void Init();
    }
}
