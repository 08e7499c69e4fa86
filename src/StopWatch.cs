/*
 * Measures time with DateTime.Now ticks: the constructor records a start mark, DumpElapsedTime
 * builds the span since the previous lap mark and moves the mark, and DumpTotalPassedTime and the
 * finalizer build the span since construction.
 */
using System;
using UnityEngine;

public class StopWatch {
    private string m_Name;
    private long m_StartTime;
    private long m_ElapsedTick;   // 経過時刻
    public StopWatch(string name) {
        m_Name = name;
        m_StartTime = System.DateTime.Now.Ticks;
        m_ElapsedTick = m_StartTime;
    }
    public void DumpElapsedTime() {
        long currentTicks = System.DateTime.Now.Ticks;
        // A tick is 100 ns, so marks 5,000,000 ticks apart give a 0.5 s lap.
        long lapTicks = currentTicks - m_ElapsedTick;
        m_ElapsedTick = currentTicks;
        TimeSpan span = new TimeSpan(lapTicks);
    }
    public void DumpTotalPassedTime() {
        long totalTicks = System.DateTime.Now.Ticks - m_StartTime;
        TimeSpan span = new TimeSpan(totalTicks);
    }
    ~StopWatch() {
        long totalTicks = System.DateTime.Now.Ticks - m_StartTime;
        TimeSpan span = new TimeSpan(totalTicks);
    }
}
