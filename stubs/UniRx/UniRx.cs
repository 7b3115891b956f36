// Stand-in for UniRx (not the real library): Subject<T> that passes OnNext values to its subscribers, and Unit.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = default;
    }

    public class Subject<T>
    {
        readonly List<Action<T>> observers = new List<Action<T>>();

        public void OnNext(T value)
        {
            foreach (Action<T> o in observers.ToArray()) o(value);
        }

        public IDisposable Subscribe(Action<T> onNext)
        {
            observers.Add(onNext);
            return new Subscription(() => observers.Remove(onNext));
        }

        sealed class Subscription : IDisposable
        {
            Action dispose;
            public Subscription(Action dispose) { this.dispose = dispose; }
            public void Dispose()
            {
                dispose?.Invoke();
                dispose = null;
            }
        }
    }
}
