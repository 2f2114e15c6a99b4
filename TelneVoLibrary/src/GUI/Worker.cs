using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// A named background job. DoWork runs on a worker thread; WorkStarted, WorkCompleted and
/// ProgressChanged run on the thread that started the job (the UI thread when it has a message
/// loop). Exceptions thrown by DoWork are kept in Exception instead of being rethrown.
/// </summary>
public class Worker
{
    /// <summary>
    /// Progress report passed to ProgressChanged.
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        public int ProgressPercentage { get; private set; }

        public string Message { get; private set; }

        public ProgressChangedEventArgs(int progressPercentage, string message)
        {
            ProgressPercentage = progressPercentage;
            Message = message;
        }
    }

    private static readonly List<Worker> s_Running = new List<Worker>();

    private Thread m_Thread;
    private SynchronizationContext m_Context;
    private volatile bool m_Done = true;

    public event EventHandler DoWork;
    public event EventHandler WorkStarted;
    public event EventHandler WorkCompleted;
    public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

    public string Name { get; private set; }

    public object Tag { get; set; }

    /// <summary>
    /// A time the work keeps for itself, e.g. when it last polled; DateTime.MinValue until set.
    /// </summary>
    public DateTime TimeStamp { get; set; } = DateTime.MinValue;

    /// <summary>
    /// True from the start of a run until DoWork has returned.
    /// </summary>
    public bool IsBusy => !m_Done;

    /// <summary>
    /// Set by CancelWorkerSync; DoWork is expected to look at it and return.
    /// </summary>
    public bool CancellationPending { get; private set; }

    /// <summary>
    /// Same as CancellationPending: the worker is being stopped.
    /// </summary>
    public bool Aborting => CancellationPending;

    /// <summary>
    /// The exception that ended DoWork, or null.
    /// </summary>
    public Exception Exception { get; private set; }

    public bool ExceptionAborted => Exception != null;

    /// <summary>
    /// The last percentage passed to ReportProgress(Sync).
    /// </summary>
    public int Reported { get; private set; }

    /// <summary>
    /// Flips on every read; lets a job show a live sign between reports.
    /// </summary>
    public bool TickTock => (m_TickTock = !m_TickTock);

    private bool m_TickTock;

    /// <summary>
    /// Workers currently running, in the order they started.
    /// </summary>
    public static Worker[] Running
    {
        get { lock (s_Running) { return s_Running.ToArray(); } }
    }

    public Worker(string name = null)
    {
        Name = name;
    }

    private DateTime m_SleepUntil = DateTime.MinValue;
    private DateTime m_WokeUp = DateTime.MinValue;

    /// <summary>
    /// Milliseconds since the last Sleep returned: how long the work has taken since it woke.
    /// </summary>
    public int Latency => (int)(DateTime.Now - m_WokeUp).TotalMilliseconds;

    /// <summary>
    /// Makes the next Sleep last until milliseconds from now (no wait when 0 or less).
    /// </summary>
    public void ResetSleepTimer(int milliseconds)
    {
        m_SleepUntil = DateTime.Now.AddMilliseconds(Math.Max(milliseconds, 0));
    }

    /// <summary>
    /// Waits until the time ResetSleepTimer set, returning early when the worker is being stopped.
    /// </summary>
    public void Sleep()
    {
        while (!CancellationPending && DateTime.Now < m_SleepUntil)
        {
            Thread.Sleep(Math.Max(Math.Min((int)(m_SleepUntil - DateTime.Now).TotalMilliseconds, 20), 1));
        }
        m_WokeUp = DateTime.Now;
    }

    /// <summary>
    /// Starts DoWork on a worker thread and returns at once. WorkCompleted is posted back to the
    /// starting thread when DoWork returns.
    /// </summary>
    public void RunWorkerAsync()
    {
        start();
    }

    /// <summary>
    /// Runs DoWork on a worker thread and returns when it has finished. While waiting, the calling
    /// thread keeps its message loop pumping, so DoWork may Invoke onto it.
    /// </summary>
    public void RunWorkerSync()
    {
        start();
        waitWhilePumping();
    }

    /// <summary>
    /// Asks DoWork to stop and waits, pumping messages, until it has returned.
    /// </summary>
    public void CancelWorkerSync()
    {
        CancellationPending = true;

        if (m_Thread != null && m_Thread != Thread.CurrentThread)
        {
            waitWhilePumping();
        }
    }

    public void ReportProgress(int percentage, string format = null, params object[] args)
    {
        Reported = percentage;
        var e = new ProgressChangedEventArgs(percentage, format == null ? null : string.Format(format, args));
        post(() => ProgressChanged?.Invoke(this, e), false);
    }

    /// <summary>
    /// Like ReportProgress, but returns only after ProgressChanged has been handled.
    /// </summary>
    public void ReportProgressSync(int percentage, string format = null, params object[] args)
    {
        Reported = percentage;
        var e = new ProgressChangedEventArgs(percentage, format == null ? null : string.Format(format, args));
        post(() => ProgressChanged?.Invoke(this, e), true);
    }

    /// <summary>
    /// Cancels a running worker and clears the reference.
    /// </summary>
    public static void SafeDestroy(ref Worker worker)
    {
        var w = worker;
        worker = null;

        if (w != null && w.IsBusy && w.m_Thread != Thread.CurrentThread)
        {
            w.CancelWorkerSync();
        }
        else if (w != null)
        {
            w.CancellationPending = true;
        }
    }

    private void start()
    {
        if (IsBusy)
        {
            throw new InvalidOperationException(MyString.Format("Worker \"{0}\" is already running.", Name));
        }

        m_Context = SynchronizationContext.Current;
        CancellationPending = false;
        Exception = null;
        m_Done = false;

        lock (s_Running) { s_Running.Add(this); }

        WorkStarted?.Invoke(this, EventArgs.Empty);

        m_Thread = new Thread(run) { IsBackground = true, Name = Name };
        m_Thread.SetApartmentState(ApartmentState.STA);
        m_Thread.Start();
    }

    private void run()
    {
        try
        {
            DoWork?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception e)
        {
            Exception = e;
        }
        finally
        {
            lock (s_Running) { s_Running.Remove(this); }
            m_Done = true;
            post(() => WorkCompleted?.Invoke(this, EventArgs.Empty), false);
        }
    }

    private void post(Action action, bool wait)
    {
        if (m_Context == null || SynchronizationContext.Current == m_Context)
        {
            action();
        }
        else if (wait)
        {
            m_Context.Send(_ => action(), null);
        }
        else
        {
            m_Context.Post(_ => action(), null);
        }
    }

    private void waitWhilePumping()
    {
        while (!m_Done)
        {
            Application.DoEvents();
            m_Thread.Join(5);
        }

        Application.DoEvents();
    }
}
