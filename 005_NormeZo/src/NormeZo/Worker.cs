/*
 * Runs a delegate on one long-lived, low-priority background thread, once per Start. The thread
 * waits on an AutoResetEvent, runs WorkerMethod when signalled, and loops. Cancel only sets a
 * flag, which WorkerMethod must poll through CancelPending. IncreaseWorkStep adds to WorkStep and
 * forwards each increment to UpdateCallback. Dispose signals the stop event and wakes the thread
 * so the loop exits.
 */
using System.Threading;

namespace NormeZo
{
    public class Worker : System.IDisposable
    {
        #region Constructor/Destructor
        public Worker(WorkFunc workerMethod)
        {
            WorkerMethod = workerMethod;
            _workThread = new Thread(DoWork);
            _workThread.Name = "Worker._workThread";
            _workThread.IsBackground = true;
            _workThread.Priority = ThreadPriority.BelowNormal;

            _resetEvent = new AutoResetEvent(false);
            _stopEvent = new ManualResetEvent(false);
            _isWorking = false;
            _cancelling = false;
            WorkStep = TotalWork = 0;

            // The thread starts at once and blocks until Start signals.
            _workThread.Start();
        }

        ~Worker()
        {
            Dispose();
        }
        #endregion

        #region Control
        private void DoWork()
        {
            while (true)
            {
                _isWorking = false;
                // Stop is checked before and after waiting, so a Dispose that wakes the wait ends
                // the loop instead of running the work again.
                if (_stopEvent.WaitOne(0)) break;
                _resetEvent.WaitOne();
                if (_stopEvent.WaitOne(0)) break;

                _isWorking = true;
                // The cancel flag is cleared at the start of each run, so a Cancel issued while
                // idle does not affect the next run.
                _cancelling = false;
                WorkerMethod();
            }
        }
        
        public void Start()
        {
            // Ignored while a run is in progress; the AutoResetEvent also merges repeated Sets
            // into one run.
            if (!_isWorking)
            {
                // invoke thread
                _resetEvent.Set();
            }
        }

        public void Cancel()
        {
            _cancelling = true;
        }
        #endregion

        #region Progess
        public void IncreaseWorkStep(int amount)
        {
            WorkStep += amount;
            // The callback runs on the calling thread, which is the worker thread when called from
            // inside WorkerMethod.
            if (UpdateCallback!=null) UpdateCallback(this, amount);
        }
        #endregion

        #region Accessors
        public bool IsBusy {get {return _isWorking;}}
        public bool CancelPending {get {return _cancelling;}}
        public delegate void WorkFunc();
        public WorkFunc WorkerMethod {get; set;}
        public delegate void CallbackFunc(Worker worker, int workStepIncreaseAmount);
        #endregion

        public CallbackFunc UpdateCallback { get; set; }
        public bool IsFinished { get; set; }
        public int WorkStep;
        public int TotalWork;

        private AutoResetEvent _resetEvent;
        private ManualResetEvent _stopEvent;
        private Thread _workThread;
        bool _isWorking;
        bool _cancelling;

        public void Dispose()
        {
            //dispose thread
            _stopEvent.Set();
            _resetEvent.Set();
            Cancel();
        }
    }
}
