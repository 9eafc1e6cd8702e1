/*
 * Holds timing helpers: a concurrent map from message keys to TimeLog totals, and a millisecond
 * difference between two timestamps. TimeLog derives an average from its running total and call
 * count.
 */
using System;
using System.Collections.Concurrent;
using Xamarin.Essentials;

namespace Warehouse.Helpers
{
    public class DebugHelper
    {
        private static DateTime? TimerStart { get; set; }
        private static DateTime? LastTimerLog { get; set; }

        private static readonly ConcurrentDictionary<string, TimeLog> _logTimes = new ConcurrentDictionary<string, TimeLog>(); 
        
        //
        //   DEBUG TIMER
        //
        public static void StartTimer()
        {
        }

        public static void StopTimer()
        {
        }

        public static void WriteLine(string message)
        {
        }

        public static void LogTime(string message)
        {
        }

        private static double TimeEllapsed(DateTime prevTime, DateTime currTime)
        {
            // Subtracts prevTime from currTime, so a 1.25 second gap gives 1250. If currTime is
            // earlier, the result is negative.
            return (currTime - prevTime).TotalMilliseconds;
        }

        private static void ShowLogTimesSummary()
        {
        }

        public class TimeLog
        {
            public double TotalTime { get; set; }
            public double NumberOfCalls { get; set; }

            /// <summary>
            /// With NumberOfCalls at zero this is a double division, giving NaN for a zero total or
            /// Infinity otherwise. It never throws.
            /// </summary>
            public double AverageTime => TotalTime / NumberOfCalls;
        }
    }
}
