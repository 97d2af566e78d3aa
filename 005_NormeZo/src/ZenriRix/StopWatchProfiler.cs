/*
 * Times and counts named sections of code, grouping them by a nesting level so the printed report
 * can show them indented. StopWatchProfiler keeps one TimeMeasure per watch name and one
 * HitCounter per count name, plus, for each indent level, the watch and counter last used there.
 * Calling watchPoint stops the running watch at the current level and starts the named one, so
 * consecutive watch points split elapsed time between names. indent and unIndent move between
 * levels 0 to 19. StopWatchProfilerList keeps named profilers in static state and exposes the one
 * last chosen by setWatchList.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZenriRix
{
    /// <summary>
    /// Counts hits for one name and keeps the indent level it was created at, which is used only
    /// when printing.
    /// </summary>
    class HitCounter
    {
        public long _count;
        public int _indent;

        public HitCounter(int indent)
        {
            _count = 0;
            _indent = indent;
        }

        public override string ToString()
        {
            return printAll();
        }

        public string printAll()
        {
            string counterToString = "";

            for (int i = 0; i < _indent; i++)
            {
                // Each level adds a "   :" prefix, so level 2 prints "   :   :" before the
                // columns.
                counterToString += "   :";
            }

            // Dashes fill the two time columns so counter lines align with TimeMeasure lines; only
            // the count is real.
            counterToString += String.Format("{0,11}, {1,12} / nb:{2,3}",
                               "---",
                               "---",
                              _count);
            return counterToString;
        }

        internal void increment()
        {
            _count++;
        }
    }
    /// <summary>
    /// A Stopwatch that also counts how many times it was entered through restart, so total time
    /// can be averaged per entry.
    /// </summary>
    class TimeMeasure : Stopwatch
    {
        public long _count;
        public int _indent;

        public TimeMeasure(int indent)
        {
            _count = 0;
            _indent =indent;
        }
        public void restart()
        {
            // Start resumes rather than resets, so elapsed time accumulates over all entries while
            // _count grows by one each call.
            Stop();
            _count++;
            Start();
        }

        public override string ToString()
        {
            return printAll();
        }

        public string printAll()
        {
            // For example, 300 ms over 4 entries gives 75 ms; with _count at 0 the double division
            // yields NaN or infinity instead of throwing.
            double averageMs=(double)ElapsedMilliseconds / (double)_count;
            double averageTics= (double)ElapsedTicks / (double)_count; ;
            string counterToString = "";

            for (int i = 0; i < _indent; i++)
            {
                counterToString += "   :";
            }


            counterToString += String.Format("{0,9:0,0}ms, {1,12:0,0} / nb:{2,3} = {3,9:0,.000000ms}, {4,12:0,.000000}",
                               ElapsedMilliseconds,
                              ElapsedTicks, _count, averageMs, averageTics);
            return counterToString;
        }

      }
        class StopWatchProfiler
    {
        /// <summary>
        /// Levels run from 0 to 19; indent stops at 19 rather than overflowing the slot arrays.
        /// </summary>
        private const int NbIndentLevel = 20;
        private int _indentLevel;
        private Dictionary<String, TimeMeasure> _stopWatchList = new Dictionary<string, TimeMeasure>();
        /// <summary>
        /// Per-level slot holding the watch currently timing that level; null until the first
        /// watchPoint at that level.
        /// </summary>
        private TimeMeasure[] _actualWatch = new TimeMeasure[NbIndentLevel];

        private Dictionary<String, HitCounter> _countPointList = new Dictionary<string, HitCounter>();
        private HitCounter[] _actualCountPoint = new HitCounter[NbIndentLevel];

        /// <summary>
        /// When false, every operation here does nothing and printAll returns an empty string.
        /// </summary>
        private bool _doIt = true;
        
        public StopWatchProfiler()
        {
            for (int i = 0; i < NbIndentLevel; i++)
            {
                _actualWatch[i] = null;
                _actualCountPoint[i]=null;
            }
            _indentLevel = 0;

        }

        public void countPoint(String countPointName)
        {
            if (_doIt)
            {
                // A name's indent level is fixed when it is first seen; later hits from another
                // level still count but print at the original indent.
                if (!_countPointList.ContainsKey(countPointName))
                    _countPointList.Add(countPointName, new HitCounter(_indentLevel));
                _actualCountPoint[_indentLevel]  = _countPointList[countPointName];
                _actualCountPoint[_indentLevel].increment();
            }
        }

        public void watchPoint(String watchPointName)
        {

            if (_doIt)
            {
                // Only one watch per level runs at a time, while watches at outer levels keep
                // running, so an outer section's time includes its inner sections.
                if (_actualWatch[_indentLevel] != null)
                {
                    _actualWatch[_indentLevel].Stop();
                }
                if (!_stopWatchList.ContainsKey(watchPointName))
                {
                    _stopWatchList.Add(watchPointName, new TimeMeasure(_indentLevel));
                }
                _actualWatch[_indentLevel] = _stopWatchList[watchPointName];
                // Hitting the same name again just counts another entry while its time keeps
                // accumulating.
                _actualWatch[_indentLevel].restart();
            }
        }
        public void startActualWatch()
        {
            if (_doIt)
            {
                if (_actualWatch[_indentLevel] != null)
                {
                    // Resumes the current level's watch and counts it as a new entry;
                    // stopActualWatch pauses without counting.
                    _actualWatch[_indentLevel].restart();
                }
            }
        }
        public void stopActualWatch()
        {
            if (_doIt)
            {
                if (_actualWatch[_indentLevel] != null)
                {
                    _actualWatch[_indentLevel].Stop();
                }
            }
        }


        public void indent()
        {
            if (_doIt)
            {
                if (_indentLevel < NbIndentLevel - 1)
                    _indentLevel++;
            }
        }

        public void unIndent()
        {
            if (_doIt)
            {
                if (_indentLevel > 0)
                    _indentLevel--;
            }
        }

        public void resetIndent()
        {
            if (_doIt)
            {
                _indentLevel=0;
            }
        }

        public override string ToString()
        {
            return printAll();
        }

        public string printAll()
        {
            string _printAll="";
            if (_doIt)
            {
                foreach (var key in _stopWatchList.Keys)
                {
                    // The name is left-aligned in 70 characters; the value prints through the
                    // measure's own printAll.
                    _printAll += String.Format("{0,-70}:{1}\n", key, _stopWatchList[key]);
                }
                foreach (var key in _countPointList.Keys)
                {
                    _printAll += String.Format("{0,-70}:{1}\n", key, _countPointList[key]);
                }
            }
            return _printAll;
        }

        public void doProfiling(bool doIt)
        {
            _doIt = doIt;
        }



        internal void clear()
        {
            // Only watches are removed; counters and per-level slots remain, so a slot may still
            // point at a removed watch.
            _stopWatchList.Clear();
        }
    }

    class StopWatchProfilerList
    {
        public static StopWatchProfiler ActualList
        {
            get { return _actualList; }
            private set { _actualList = value; }
        }

        private static Dictionary<String, StopWatchProfiler> _stopWarchListList=new Dictionary<string, StopWatchProfiler>();
        private static StopWatchProfiler _actualList=null;
        private static bool _doIt = true;

        public static void doProfiling(bool doIt)
        {
            _doIt = doIt;
        }
        public static void setWatchList(String watchListName)
        {
            // A new profiler takes the current static _doIt, so later doProfiling calls affect
            // only profilers created afterwards.
            if (!_stopWarchListList.ContainsKey(watchListName))
            {
                _stopWarchListList.Add(watchListName, new StopWatchProfiler());
                _stopWarchListList[watchListName].doProfiling(_doIt);
            }
            _actualList = _stopWarchListList[watchListName];
            // Selecting a list, new or existing, always restarts it at indent level 0.
            _actualList.resetIndent();
        }
    }
}
