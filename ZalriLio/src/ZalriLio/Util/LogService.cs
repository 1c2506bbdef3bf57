using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;

using Mono.Cecil;

using log4net;
using log4net.Config;
using log4net.Appender;
using log4net.Layout;
using log4net.Core;
using log4net.Util;

using Microsoft.Win32;

using ZalriLio.Shared.Registry;

namespace ZalriLio.Util
{
	public class LogService
	{
		public static LogService GetLogService()
		{
			lock(instanceReserved)
			{
				if(instance == null)
				{
					instance = new LogService();
				}

				return instance;
			}
		}

		public static ILog GetLogger(System.Type type)
		{
			return LogManager.GetLogger(type);
		}

		public static ILog GetLogger(object source)
		{
			return GetLogger(source.GetType());
		}

		private LogService()
		{
		}

		private void InitialiseLevels()
		{
			lock(instanceReserved)
			{
				if(levelList!=null)
				{
					return;
				}

				List<Level> newList=new List<Level>();
				Dictionary<string,Level> newMap=new Dictionary<string,Level>(StringComparer.Create(CultureInfo.InvariantCulture, true));

				Type levType=typeof(Level);
				MemberInfo[] levMembers=levType.FindMembers(
						MemberTypes.Field,
						BindingFlags.Public|BindingFlags.Static,
						IsLevelField,
						null
					);
				foreach(MemberInfo m in levMembers)
				{
					FieldInfo fi=(FieldInfo)m;	// we know it's FieldInfo from earlier filter
					Level lvl=fi.GetValue(null) as Level;
					if(null!=lvl)
					{
						newList.Add(lvl);
						newMap.Add(lvl.Name, lvl);
					}
				}

				levelMap=newMap;
				levelList=newList.AsReadOnly();
			}
		}

		/// <summary>
		/// Returns all valid log levels.
		/// </summary>
		/// <returns>A read-only list of <see cref="Level"/>s.</returns>
		public IList<Level> GetLevels()
		{
			InitialiseLevels();
			return levelList;
		}

		public bool HasLevel(string name)
		{
			InitialiseLevels();
			return levelMap.ContainsKey(name);
		}

		public Level this[string name]
		{
			get
			{
				InitialiseLevels();
				Level result;
				levelMap.TryGetValue(name, out result);
				return result ?? Level.Warn;
			}
		}

		private static void ClearOldLogFiles(string loggingFolder)
		{
			try
			{
				DirectoryInfo di=new DirectoryInfo(loggingFolder);
				FileInfo[] logFiles=di.GetFiles("ExceptionHunter_log*.log", SearchOption.TopDirectoryOnly);

				// Delete any log files where the last write time is over 7 days ago
				DateTime lastWriteTimeCutOff=DateTime.Now;
				int maxOldLogLifetime=7;
				lastWriteTimeCutOff=lastWriteTimeCutOff.Subtract(new TimeSpan(maxOldLogLifetime,0,0,0,0));
				StringComparer stringComparer=StringComparer.Create(CultureInfo.CurrentUICulture, true);
				foreach(FileInfo fileInfo in logFiles)
				{
					if(0!=stringComparer.Compare(fileInfo.Extension, ".log"))
					{
						continue;
					}

					if(fileInfo.LastWriteTime<lastWriteTimeCutOff)
					{
						// try to delete, but don't worry if we can't
						try
						{
							fileInfo.Delete();
						}
						catch(IOException)
						{
							;
						}
						catch(SecurityException)
						{
							;
						}
						catch(UnauthorizedAccessException)
						{
							;
						}
					}
				}
			}
			catch(ArgumentException)
			{
				; // oh well, don't worry if we can't delete we just have a few extra logs hanging around
			}
			catch(SecurityException)
			{
				; // oh well, don't worry if we can't delete we just have a few extra logs hanging around
			}
			catch(IOException)
			{
				; // oh well, don't worry if we can't delete we just have a few extra logs hanging around
			}
			catch(UnauthorizedAccessException)
			{
				; // oh well, don't worry if we can't delete we just have a few extra logs hanging around
			}
		}

		private Level ReadRegistryLogLevel()
		{
			IRegistryAccess reg=null;
			try
			{
				Level logLevel=null;

				reg=RegistryAccessFactory.GetLocalRegistryAccess(false);

				if(reg.HasValue(Registry.CurrentUser, loggingSettings, loggingLevelValueName))
				{
					string strLevelFromReg=reg.GetValue(Registry.CurrentUser, loggingSettings, loggingLevelValueName, LogLevelDefault) as string;
					if(null!=strLevelFromReg)
					{
						logLevel=this[strLevelFromReg];
					}
				}

				if(null==logLevel)
				{
					logLevel=Level.Warn;
					RegistryKey rk=null;
					try
					{
						rk=Registry.CurrentUser.CreateSubKey(loggingSettings);
						rk.SetValue(loggingLevelValueName, logLevel.ToString(), RegistryValueKind.String);
						rk.Close();	// clears rk
						rk=null;
					}
					catch(ArgumentException)
					{
						; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
					}
					catch(FormatException)
					{
						; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
					}
					catch(System.IO.IOException)
					{
						; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
					}
					catch(InvalidOperationException)
					{
						; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
					}
					catch(NotSupportedException)
					{
						; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
					}
					catch(SecurityException)
					{
						; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
					}
					catch(TypeInitializationException)
					{
						; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
					}
					catch(UnauthorizedAccessException)
					{
						; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
					}
					finally
					{
						if(null!=rk)
						{
							try
							{
								rk.Close();
							}
							catch(Exception)
							{
							}
						}
					}
				}

				reg.Dispose();
				reg=null;
				return logLevel;
			}
			catch(ArgumentException)
			{
				; // don't bother logging failures to grab values from the registry, they're not likely to make it to the log file - it's almost certainly a programmer error anyway
			}
			catch(InvalidOperationException)
			{
				;
			}
			catch(NotSupportedException)
			{
				;
			}
			catch(SecurityException)
			{
				; // don't bother logging failures to grab values from the registry, they're not likely to make it to the log file
			}
			catch(TypeInitializationException)
			{
				; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
			}
			catch(System.IO.IOException)
			{
				; // don't bother logging failures to write to the registry, they're not likely to make it to the log file
			}
			catch(UnauthorizedAccessException)
			{
				;
			}
			catch(FormatException)
			{
				;
			}
			finally
			{
				if(null!=reg)
				{
					try
					{
						reg.Dispose();
					}
					catch(Exception)
					{
					}
				}
			}

			return Level.Warn;
		}

		public void InitialiseLogging()
		{
			if(null!=logFilename)
			{
				return;
			}

			string loggingFolder=StorageFolders.GetLoggingFolderPath();

			// make sure the directory exists
			try
			{
				if(!Directory.Exists(loggingFolder))
				{
					Directory.CreateDirectory(loggingFolder);
				}
			}
			catch(System.IO.IOException)
			{
				;	// oh well, worst that happens is that logging doesn't take place
			}
			catch(UnauthorizedAccessException)
			{
				;	// oh well, worst that happens is that logging doesn't take place
			}

			ClearOldLogFiles(loggingFolder);

			logFilename=Path.Combine(loggingFolder, string.Format("ExceptionHunter_log_{0}.log", Guid.NewGuid()));

			FileAppender fileAppender=new FileAppender()
			{
				File=logFilename,
				LockingModel=new FileAppender.MinimalLock(),
				ImmediateFlush=true,
				SecurityContext=NullSecurityContext.Instance
			};

			// read the configured log level from the registry
			fileAppender.Threshold=ReadRegistryLogLevel();

			// Set up a pattern
			PatternLayout patternLayout = new PatternLayout("%utcdate{dd MMM yyyy HH:mm:ss,fff} [%thread] %-5level %logger - %message%newline");
			fileAppender.Layout=patternLayout;
			patternLayout.ActivateOptions();
			
			// Tell the logger to use the file
			fileAppender.ActivateOptions();
			BasicConfigurator.Configure(fileAppender);
			
			// Write a header
			ILog log=GetLogger(this);
			if(log.IsInfoEnabled)
			{
				log.Warn("Starting new Exception Hunter session");
				log.Warn(string.Format("Version: {0} ", AssemblyNameReference.Parse( Assembly.GetAssembly(typeof(LogService)).FullName ).Version));
			}

			// hook up eventing for unhandled exceptions
			AppDomain.CurrentDomain.UnhandledException+=UnhandledExceptionCaught;
		}

		private void UnhandledExceptionCaught(object sender, UnhandledExceptionEventArgs e)
		{
			ILog log=GetLogger(this);
			string message;
			if(log.IsErrorEnabled)
			{
				object exObj=e.ExceptionObject;
				if(exObj is Exception)
				{
					Exception ex=exObj as Exception;
					message=string.Format("LogService caught unhandled exception in AppDomain: '{0}'", ex.Message);
					log.Error(message, ex);
					return;
				}
				else
				{
					message=string.Format("LogServer caught an extremely nasty unhandled non-CLR exception in AppDomain: '{0}'", exObj);
					log.Error(message);
					message=string.Format("Stack trace when notified of non-CLR exception:\r\n{0}", Environment.StackTrace);
					log.Error(message);
					return;
				}
			}
		}

		public string LogFilename
		{
			get
			{
				if(null==logFilename)
				{
					InitialiseLogging();
				}
				return logFilename;
			}
		}



		#region Level Access Members

		private static bool IsLevelField(MemberInfo x, object y)
		{
			FieldInfo fi=x as FieldInfo;
			return (null!=fi)
				&&
				(fi.IsStatic)
				&&
				(fi.FieldType==typeof(Level))
				;
		}

		#endregion

		private const string loggingSettings=@"Software\ZalriLio\Exception Hunter\Logging";
		private const string loggingLevelValueName="Level";
		private const string LogLevelDefault="WARN";

		private static readonly object instanceReserved=new object();
		private static LogService instance=null;

		private IList<Level> levelList;
		private IDictionary<string, Level> levelMap;

		private string logFilename=null;

	}
}
