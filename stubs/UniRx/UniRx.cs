// Stand-in for UniRx (not the real library): Subject<T> whose OnNext has no observers to call, and Unit.
namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = default;
    }

    public class Subject<T>
    {
        public void OnNext(T value) { }
    }
}
