/*
 * Contract for objects that expose Init and report whether it ran.
 */
namespace HyperCasual
{
    public interface IInitializable
    {
        bool IsInitialized { get; }
        void Init();
    }
}
