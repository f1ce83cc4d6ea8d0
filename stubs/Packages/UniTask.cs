// Stand-in for UniTask (Cysharp.Threading.Tasks), which no registry here serves: an awaitable
// for `async UniTask` methods, Forget, and Delay on the frame loop. No threads: a delay ends in
// the frame where game time passes it, on the frame loop's own thread, so runs repeat exactly.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Update = 5
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        static readonly List<(Promise promise, float due, bool unscaled, CancellationToken token)> delays = new();

        readonly Promise promise;

        internal UniTask(Promise promise) { this.promise = promise; }

        public Awaiter GetAwaiter() => new(promise);

        /// <summary>Ends once game time (or real time) has passed the delay; cancelled with its token.</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var promise = new Promise();
            float now = ignoreTimeScale ? Time.unscaledTime : Time.time;
            // delayTiming is ignored. Every delay is checked once per frame after Update, whereas
            // UniTask resumes on the chosen player-loop timing.
            delays.Add((promise, now + millisecondsDelay / 1000f, ignoreTimeScale, cancellationToken));
            return new UniTask(promise);
        }

        /// <summary>Run by the frame loop after Update.</summary>
        internal static void Tick()
        {
            foreach (var delay in delays.ToArray())
            {
                // A token that is already cancelled when Delay is called is only noticed here, in
                // the next frame, whereas UniTask returns a cancelled task at once.
                if (delay.token.IsCancellationRequested)
                {
                    delays.Remove(delay);
                    delay.promise.Complete(new OperationCanceledException(delay.token));
                }
                else if ((delay.unscaled ? Time.unscaledTime : Time.time) >= delay.due)
                {
                    delays.Remove(delay);
                    delay.promise.Complete(null);
                }
            }
        }

        internal static void Clear() => delays.Clear();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise promise;

            internal Awaiter(Promise promise) { this.promise = promise; }

            public bool IsCompleted => promise == null || promise.completed;

            public void GetResult()
            {
                if (promise?.exception != null)
                    ExceptionDispatchInfo.Throw(promise.exception);
            }

            public void OnCompleted(Action continuation)
            {
                if (promise == null)
                    continuation();
                else
                    promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    internal sealed class Promise
    {
        Action continuation;
        internal bool completed;
        internal Exception exception;
        internal Action moveNext;

        internal void Complete(Exception error)
        {
            if (completed)
                return;
            completed = true;
            exception = error;
            var next = continuation;
            continuation = null;
            next?.Invoke();
        }

        /// <summary>
        /// A promise here can be awaited any number of times, since continuations are chained,
        /// whereas a UniTask may be awaited only once.
        /// </summary>
        internal void OnCompleted(Action next)
        {
            if (completed)
                next();
            else
                continuation += next;
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        Promise promise;

        public static AsyncUniTaskMethodBuilder Create() => new() { promise = new Promise() };

        public UniTask Task => new(promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() => promise.Complete(null);

        public void SetException(Exception exception) => promise.Complete(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => awaiter.OnCompleted(MoveNext(ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => awaiter.UnsafeOnCompleted(MoveNext(ref stateMachine));

        /// <summary>The state machine is boxed once, at its first real await, and resumed from there.</summary>
        Action MoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (promise.moveNext == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                promise.moveNext = boxed.MoveNext;
            }
            return promise.moveNext;
        }
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs the task without awaiting it: cancellation is dropped, other errors logged.</summary>
        public static void Forget(this UniTask task)
        {
            var awaiter = task.GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                try
                {
                    awaiter.GetResult();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            });
        }
    }
}
