// Stand-in for the UniExtensions/MagicThread threading library (and the project's numbered copies
// MagicThread2..MagicThread8): each class owns one real background worker thread that runs the
// routines handed to its Start one after another, stepping each with MoveNext until it ends.
// A routine that throws is logged once and dropped, and that class's RestartThreadN flag is raised.
// A routine handed over during a frame starts when the frame ends (after the caller has set its
// own "running" flags), and the frame ends once it has run, within a time limit: the work a real
// machine's threads would do between two frames.
// StandIn.Engine.Reset() drops queued routines, stops the running ones at their next yield and
// waits for every worker to go idle, so no routine of one test runs on into the next.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UniExtensions
{
    /// <summary>One background worker with a queue of routines, shared by the eight MagicThread classes.</summary>
    internal sealed class Worker
    {
        const int ResetTimeoutMs = 5000;
        static readonly List<Worker> all = new List<Worker>();

        const int FrameTimeoutMs = 5000;

        static Worker()
        {
            StandIn.Engine.Resetting += ResetAll;
            StandIn.Engine.FrameEnding += AwaitAll;
        }

        readonly string name;
        readonly Action<bool> setRestart;
        readonly object gate = new object();
        readonly Queue<IEnumerator> queue = new Queue<IEnumerator>();
        readonly List<IEnumerator> handedOver = new List<IEnumerator>();
        Thread thread;
        bool busy;
        volatile int generation;

        internal Worker(string name, Action<bool> setRestart)
        {
            this.name = name;
            this.setRestart = setRestart;
            lock (all) all.Add(this);
        }

        internal void Start(IEnumerator routine)
        {
            if (routine == null) return;
            lock (gate) handedOver.Add(routine);
        }

        // Queues what was handed over this frame and wakes the thread.
        void Release()
        {
            lock (gate)
            {
                foreach (IEnumerator routine in handedOver) queue.Enqueue(routine);
                handedOver.Clear();
                if (queue.Count == 0) return;
                if (thread == null)
                {
                    thread = new Thread(Loop) { IsBackground = true, Name = name };
                    thread.Start();
                }
                Monitor.PulseAll(gate);
            }
        }

        void Loop()
        {
            while (true)
            {
                IEnumerator routine;
                int gen;
                lock (gate)
                {
                    // A thread given up on by a timed-out reset leaves the queue to its successor.
                    while (queue.Count == 0 && thread == Thread.CurrentThread) Monitor.Wait(gate);
                    if (thread != Thread.CurrentThread) return;
                    routine = queue.Dequeue();
                    gen = generation;
                    busy = true;
                }
                try { Run(routine, gen); }
                finally
                {
                    lock (gate)
                    {
                        if (thread == Thread.CurrentThread) busy = false;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        void Run(IEnumerator routine, int gen)
        {
            try
            {
                while (generation == gen && routine.MoveNext())
                {
                    // BackgroundTask or null: go straight on. WaitForSeconds (its time is not
                    // readable from here) and anything else: give up the time slice, then go on.
                    object step = routine.Current;
                    if (step != null && !(step is Async.BackgroundTask)) Thread.Sleep(0);
                }
            }
            catch (Exception e)
            {
                if (generation != gen) return;
                Debug.LogError(e.Message);
                setRestart(true);
            }
        }

        // Drops the queue, stops the running routine at its next yield and waits until it has.
        bool Stop(int deadline)
        {
            lock (gate)
            {
                queue.Clear();
                handedOver.Clear();
                generation++;
                while (busy)
                {
                    int left = deadline - Environment.TickCount;
                    if (left <= 0)
                    {
                        // Stuck inside one step: abandon that thread; a new one serves later routines.
                        thread = null;
                        busy = false;
                        Monitor.PulseAll(gate);
                        return false;
                    }
                    Monitor.Wait(gate, left);
                }
                return true;
            }
        }

        // The frame ends once the routines handed over during it have run, or the time is up.
        static void AwaitAll()
        {
            Worker[] workers;
            lock (all) workers = all.ToArray();
            int deadline = Environment.TickCount + FrameTimeoutMs;
            foreach (Worker w in workers) w.Release();
            foreach (Worker w in workers)
                lock (w.gate)
                    while ((w.busy || w.queue.Count > 0) && deadline - Environment.TickCount > 0)
                        Monitor.Wait(w.gate, deadline - Environment.TickCount);
        }

        static void ResetAll()
        {
            Worker[] workers;
            lock (all) workers = all.ToArray();
            int deadline = Environment.TickCount + ResetTimeoutMs;
            foreach (Worker w in workers)
                if (!w.Stop(deadline))
                    Console.Error.WriteLine(w.name + ": a routine did not reach a yield within " + ResetTimeoutMs + " ms of the reset; its thread was abandoned.");
            foreach (Worker w in workers) w.setRestart(false);
        }
    }
}

namespace UniExtensions.Async
{
    /// <summary>Yielded by a routine to go on running on its background thread.</summary>
    public class BackgroundTask
    {
        public BackgroundTask() { }
    }
}

public static class MagicThread
{
    public static volatile bool RestartThread1;
    static readonly UniExtensions.Worker worker = new UniExtensions.Worker("MagicThread", v => RestartThread1 = v);

    /// <summary>Queues the routine on this class's worker (background is always true in the game).</summary>
    public static void Start(IEnumerator routine, bool background) => worker.Start(routine);
}

public static class MagicThread2
{
    public static volatile bool RestartThread2;
    static readonly UniExtensions.Worker worker = new UniExtensions.Worker("MagicThread2", v => RestartThread2 = v);
    public static void Start(IEnumerator routine, bool background) => worker.Start(routine);
}

public static class MagicThread3
{
    public static volatile bool RestartThread3;
    static readonly UniExtensions.Worker worker = new UniExtensions.Worker("MagicThread3", v => RestartThread3 = v);
    public static void Start(IEnumerator routine, bool background) => worker.Start(routine);
}

public static class MagicThread4
{
    public static volatile bool RestartThread4;
    static readonly UniExtensions.Worker worker = new UniExtensions.Worker("MagicThread4", v => RestartThread4 = v);
    public static void Start(IEnumerator routine, bool background) => worker.Start(routine);
}

public static class MagicThread5
{
    public static volatile bool RestartThread5;
    static readonly UniExtensions.Worker worker = new UniExtensions.Worker("MagicThread5", v => RestartThread5 = v);
    public static void Start(IEnumerator routine, bool background) => worker.Start(routine);
}

public static class MagicThread6
{
    public static volatile bool RestartThread6;
    static readonly UniExtensions.Worker worker = new UniExtensions.Worker("MagicThread6", v => RestartThread6 = v);
    public static void Start(IEnumerator routine, bool background) => worker.Start(routine);
}

public static class MagicThread7
{
    public static volatile bool RestartThread7;
    static readonly UniExtensions.Worker worker = new UniExtensions.Worker("MagicThread7", v => RestartThread7 = v);
    public static void Start(IEnumerator routine, bool background) => worker.Start(routine);
}

public static class MagicThread8
{
    public static volatile bool RestartThread8;
    static readonly UniExtensions.Worker worker = new UniExtensions.Worker("MagicThread8", v => RestartThread8 = v);
    public static void Start(IEnumerator routine, bool background) => worker.Start(routine);
}
