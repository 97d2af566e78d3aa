/*
 * Keeps a game clock as a millisecond count that moves up or down, and turns it into hours,
 * minutes and seconds for display. Callers advance it with changeTime and read it through
 * ToString, which recomputes the split fields first, so those fields are current only right after
 * that call or a constructor.
 */
using System;
using System.Linq;

//GameTime _timeMilliseconds represents saving of the time in Milliseconds
namespace NormeZo.Games
{
    public class GameTime
    {
        /// <summary>
        /// The authoritative value; the hour, minute and second fields below are derived from it.
        /// </summary>
        long _timeMilliseconds;
        int _timeHours;
        int _timeMinutes;
        int _timeSeconds;
        bool _countdown;

        bool _showHours;
        bool _showMinutes;
        bool _showSeconds;

        /// <summary>
        /// Millisecond value that resetTime restores in countdown mode.
        /// </summary>
        int _startTime;

        public GameTime()
        {
            _timeMilliseconds = 0;
            _countdown = false;
            _startTime = 0;
            timeFormattingFromMilliseconds();
            _showHours = true;
            _showMinutes = true;
            _showSeconds = true;
        }

        /// <summary>
        /// startTime is in milliseconds, since it is copied straight into the counter.
        /// </summary>
        public GameTime(int startTime, bool countdown)
        {
            _startTime = startTime;
            _countdown = countdown;
            _timeMilliseconds = startTime;
            timeFormattingFromMilliseconds();
            _showHours = true;
            _showMinutes = true;
            _showSeconds = true;
        }

        public GameTime(int hours, int minutes, int seconds)
        {
            _timeHours = hours;
            _timeMinutes = minutes;
            _timeSeconds = seconds;

            // Countdown stays off and the start time stays 0, so resetTime on this instance
            // returns to 0, not to the given time.
            TimeMillisecondsSaving();

            _showHours = true;
            _showMinutes = true;
            _showSeconds = true;
        }

        //formating the time into a long variable _timeMilliseconds
        private void TimeMillisecondsSaving()
        {
            // The products are computed in int before widening to long, so the sum must fit in an
            // int, about 596 hours.
            _timeMilliseconds = _timeHours * 3600 * 1000 + _timeMinutes * 60 * 1000 + _timeSeconds * 1000;
        }

        //create "human readable" time from long variable _timeMilliseconds
        private void timeFormattingFromMilliseconds()
        {
            // The cast applies before the division. Example: 3723000 ms gives hours 1, minutes 62
            // − 60 = 2, seconds 3723 − 3600 − 120 = 3. Negative counts truncate toward zero.
            _timeHours = (int)_timeMilliseconds / (3600 * 1000);
            _timeMinutes = (int)((_timeMilliseconds / (60 * 1000)) - (_timeHours * 60));
            _timeSeconds = (int)((_timeMilliseconds / 1000) - (_timeHours * 3600)  - (_timeMinutes * 60));
        }

        //changes time continous forward or backwards according to countdown variable
        public void changeTime(int TimeElapsedInMilliseconds)
        {
            // There is no clamp, so a countdown keeps going below zero and the split fields then
            // turn negative.
            if (_countdown)
            {
                _timeMilliseconds = _timeMilliseconds - TimeElapsedInMilliseconds;
            }
            else{
                _timeMilliseconds = _timeMilliseconds + TimeElapsedInMilliseconds;
            }
        }

        //same as the one with int
        public void changeTime(Int64 TimeElapsedInMilliseconds)
        {
            if (_countdown)
            {
                _timeMilliseconds = _timeMilliseconds - TimeElapsedInMilliseconds;
            }
            else
            {
                _timeMilliseconds = _timeMilliseconds + TimeElapsedInMilliseconds;
            }
        }

        //resets time according to countdown mode between the start and 0
        public void resetTime()
        {
            if (_countdown)
            {
                _timeMilliseconds = _startTime;
            }
            else
            {
                _timeMilliseconds = 0;
            }
        }

        //countdown properties
        public void activateCountdown()
        {
            // Switching direction keeps the current value instead of resetting it.
            _countdown = true;
        }

        public void activateCountUp()
        {
            _countdown = false;
        }

        //startTime asssignment
        public void setStartTime(int startTime)
        {
            // Takes effect only at the next resetTime in countdown mode; the current counter is
            // unchanged.
            _startTime = startTime;
        }

        //change what is shown and what not
        public void changeFormat(bool showHours, bool showMinutes, bool showSeconds)
        {
            _showHours = showHours;
            _showMinutes = showMinutes;
            _showSeconds = showSeconds;
        }

        //conversion into a string datatype
        public override string ToString()
        {
            timeFormattingFromMilliseconds();

            string str = "Time";

            // For 3723000 ms: all three flags give "1:2:3", hours and minutes give "1:2", and
            // minutes alone give "Min:2".
            if (_showHours == true && _showMinutes == true && _showSeconds == true)
            {
                str = _timeHours.ToString() + ":" + _timeMinutes.ToString() + ":" + _timeSeconds.ToString();
            }
            else if (_showMinutes == true)
            {
                if (_showHours == true)
                {
                    str = _timeHours.ToString() + ":" + _timeMinutes.ToString();
                }
                else if (_showSeconds == true)
                {
                    //allwas display in format 00:00
                    if (_timeMinutes < 10)
                    { 
                        // Both parts are padded to two digits, and the hours are not folded into
                        // the minutes, so 3723000 ms shows "02:03".
                        if (_timeSeconds < 10)
                        {
                            str = "0" + _timeMinutes.ToString() + ":0" + _timeSeconds.ToString();
                        }
                        else
                        {
                            str = "0" + _timeMinutes.ToString() + ":" + _timeSeconds.ToString();
                        }
                    }
                    else
                    {

                        if (_timeSeconds < 10)
                        {
                            str = _timeMinutes.ToString() + ":0" + _timeSeconds.ToString();
                        }
                        else
                        {
                            str =_timeMinutes.ToString() + ":" + _timeSeconds.ToString();
                        }
                    }
                }
                else
                {
                    str = "Min:" + _timeMinutes.ToString();
                }
            }
            else if (_showSeconds == true)
            {
                // Reached when minutes are off and seconds are on; the hours flag is ignored here.
                str = _timeSeconds.ToString();
            }
            else
            {
                // Hours alone, or no flags at all, have no format.
                throw new NotSupportedException();
            }

                return str;
        }

        public Int64 MilliSeconds
        {
            get { return this._timeMilliseconds; }
            // Writing here skips the split fields, which refresh only at the next ToString.
            protected set { this._timeMilliseconds = value; }
        }
    }

}
