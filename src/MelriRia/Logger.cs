/*
 * Captures Unity log messages into a bounded in-memory history and lets others subscribe to the
 * same stream. Unity's log callback feeds OnLog, which raises mLogged. StoreLogData is always
 * subscribed, and extra listeners are added with RegisterForLogs. The history can be read back as
 * copies or as a numbered text dump.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using System;

namespace MelriRia
{
    public class LogData
	{
		public string message;
		public string stack;
		public LogType type;

        public LogData(string message, string stack, LogType type)
        {
            this.message = message;
            this.stack = stack;
            this.type = type;
        }

        /// <summary>
        /// Copy constructor used by getRecentLogs, so callers cannot change the stored entries.
        /// </summary>
        public LogData(LogData other)
        {
            message = other.message;
            stack = other.stack;
            type = other.type;
        }
    }

	public class LogManager
    {
        public static readonly int MAX_NUMBER_OF_LOGS = 200;

        private List<LogData> logs;

        public static LogManager instance;

        private event Action<string, string, LogType> mLogged;

        public LogManager()
        {
            logs = new List<LogData>();
            // Registration happens here, so capture starts at the first sharedManager call;
            // messages logged before that are not stored.
            Application.RegisterLogCallback(new Application.LogCallback(OnLog));
            mLogged += StoreLogData;
        }

        public static LogManager sharedManager()
        {
            if (instance == null)
            {
                instance = new LogManager();
            }
            return instance;
        }

        public void RegisterForLogs(Action<string, string, LogType> action)
        {
            mLogged += action;
        }

        public void deregisterForLogs(Action<string, string, LogType> action)
        {
            mLogged -= action;
        }

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			// StoreLogData is private and added in the constructor, so outside callers cannot
			// remove it and mLogged keeps at least one handler.
			mLogged(condition,stackTrace,type);
		}

		private void StoreLogData(string message, string stack, LogType type)
        {
            logs.Add(new LogData(message, stack, type));
            // Keeps the newest 200 entries: adding the 201st removes the oldest, at index 0.
            if (logs.Count > MAX_NUMBER_OF_LOGS)
            {
                logs.RemoveAt(0);
            }
        }

		public List<LogData> getRecentLogs()
		{
			List<LogData> retVal = new List<LogData>();
			for(int i=0; i<logs.Count;++i)
			{
				retVal.Add(new LogData(logs[i]));
			}
			return retVal;
		}
		
		public string getLogsAsString()
		{
			StringBuilder sb = new StringBuilder();
			for(int i=0; i<logs.Count;++i)
			{
				appendLogToStringBuilder(sb,logs[i],i+1);
			}
			return sb.ToString();
		}

		private void appendLogToStringBuilder(StringBuilder sb,LogData log,int idx)
		{
			string data;
			// Stack traces are printed only for Error, Exception and Assert entries, and numbering
			// starts at 1.
			if(log.type == LogType.Error || log.type == LogType.Exception || log.type == LogType.Assert)
			{
				data = string.Format("log{0}:\nmessage:  {1}\nstack trace:\n{2}\nLog Type:  {3}\n\n",
				                     idx,log.message,log.stack, log.type.ToString());
				
			}
			else
			{
				data = string.Format("log{0}:\nmessage:  {1}\nLog Type:  {2}\n\n",
				                     idx,log.message, log.type.ToString());
			}
			sb.Append(data);
		}

    }
}
