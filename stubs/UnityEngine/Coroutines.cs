// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, WaitUntil, ...) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double waitUntil;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        readonly float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = EngineLoop.realTime + waitTime;
                if (EngineLoop.realTime + 1e-6 < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    internal static class Coroutines
    {
        internal static List<Coroutine> running = new List<Coroutine>();
        sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double due; }
        static List<InvokeEntry> invokes = new List<InvokeEntry>();

        internal static void Clear() { running.Clear(); invokes.Clear(); }

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator e, string method)
        {
            if (e == null) return null;
            if (mb.destroyed || mb.go == null || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (mb.go != null ? mb.go.name : "") + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = mb, method = method, root = e };
            c.stack.Push(e);
            running.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; break; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.wait = y;
                c.waitFrame = EngineLoop.FrameCount;
                if (y is WaitForSeconds ws) c.waitUntil = EngineLoop.gameTime + ws.seconds;
                return;
            }
            c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            object w = c.wait;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (EngineLoop.FrameCount <= c.waitFrame) return false;
            if (w is WaitForSeconds) return EngineLoop.gameTime + 1e-6 >= c.waitUntil;
            return true;
        }

        internal static void Step()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (Ready(c)) Advance(c);
            }
            running.RemoveAll(c => c.done);

            foreach (InvokeEntry inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || EngineLoop.gameTime + 1e-6 < inv.due) continue;
                invokes.Remove(inv);
                if (inv.owner.destroyed) continue;
                MethodInfo mi = Life.Find(inv.owner.GetType(), inv.name);
                if (mi == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
                else Life.Invoke(mi, inv.owner, null);
            }
        }

        internal static void Stop(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in running) if (c.owner == (object)mb && !c.done && which(c)) c.done = true;
        }

        internal static void StopOwner(MonoBehaviour mb)
        {
            Stop(mb, c => true);
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time)
        {
            invokes.Add(new InvokeEntry { owner = mb, name = name, due = EngineLoop.gameTime + time });
        }
    }
}
