// Stand-in for Unity's Addressables: loading an asset by key gives the catalog's one instance for that
// key, so edits to a loaded prefab stay for the rest of the run.
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>The catalog's assets by key; the game's catalog (RoR2.AssetCatalog) fills it.</summary>
        internal static readonly Dictionary<object, object> assets = new Dictionary<object, object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            return new AsyncOperationHandle<T>((T)assets[key]);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        public AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion()
        {
            return result;
        }
    }
}
