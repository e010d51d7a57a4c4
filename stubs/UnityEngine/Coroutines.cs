// Stand-in for UnityEngine.Coroutine, WaitForSeconds and AsyncOperation (Unity engine): the coroutine scheduler.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Done on the frame after it was made unless a subclass says otherwise.
    public class AsyncOperation
    {
        internal bool done;

        // Read by the coroutine scheduler; a web request's operation overrides it.
        public virtual bool isDone { get { return done; } }
    }

    // Runs on the frames of its behaviour; a yielded IEnumerator runs nested until it ends.
    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object wait;
        private int readyFrame;
        private double readyTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Resume()
        {
            if (done)
            {
                return;
            }
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
            {
                done = true;
                return;
            }
            bool ready = Loop.frame >= readyFrame
                && (!(wait is WaitForSeconds) || Loop.time >= readyTime - 1e-9)
                && (!(wait is AsyncOperation op) || op.isDone)
                && (!(wait is Coroutine other) || other.done);
            if (ready)
            {
                Advance();
            }
        }

        internal void Advance()
        {
            while (true)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Host.Write("Error: " + e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                        return;
                    }
                    continue;
                }
                wait = top.Current;
                if (wait is IEnumerator nested && !(wait is AsyncOperation))
                {
                    stack.Push(nested);
                    continue;
                }
                readyFrame = Loop.frame + 1;
                if (wait is WaitForSeconds w)
                {
                    readyTime = Loop.time + w.seconds;
                }
                return;
            }
        }
    }
}
