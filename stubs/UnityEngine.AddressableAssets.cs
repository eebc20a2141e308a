// Stand-in for Unity's Addressables (host): the game's assets by address, served by the
// stand-in's game resources, loaded at once.
namespace UnityEngine.AddressableAssets
{
    public struct AsyncOperationHandle<T>
    {
        internal T result;
        public T WaitForCompletion() => result;
    }

    public static class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(string key) where T : Object =>
            new AsyncOperationHandle<T> { result = RoR2.GameResources.Load<T>(key) };
    }
}
