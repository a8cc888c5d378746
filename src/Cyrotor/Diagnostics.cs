/*
 * Collects log messages, warnings, errors and failed assertions into a queue, each with its
 * caller's stack frame and a flag word of type bits plus tag bits. Every application update, Flush
 * adds tag bits from the calling class's TagAttribute marks, sends assertions to AssertionFailed,
 * and sends other messages to MessageLogged unless the Filters tags exclude them. Tags become bits
 * on first use, shared by callers, the filter and the stack scan. Progress and MultiplayerProgress
 * hold static loading state for one local bar and for each remote player, and raise a change event
 * on every update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using Cyrotor.Interop.Steamworks;
using Cyrotor.Threading;
using Cyrotor.Unity.Framework;

using UnityEngine;

namespace Cyrotor
{
	public static class Diagnostics
	{
        /// <summary>
        /// A class can carry several tags. Flush reads them from the outermost type that declares
        /// the logging method, and from that type's base types, so each tag name turns into a bit
        /// in the message's flags.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
        public class TagAttribute : Attribute
        {
            public TagAttribute(string key)
            {
                this.Name = key;
            }

            public string Name { get; private set; }
        }

		public delegate void AssertionFailedEventHandler(LogMessage message);
		public delegate void MessageLoggedEventHandler(LogMessage message);

		public enum LogFormat
		{
			Html,
			Text,
		}

		/// <summary>
		/// The type occupies bits 24 and 25 of a message's flags, above the 24 tag bits that ToFlag
		/// hands out, so a type and tags can be OR-ed into one int. Assertion sets both bits, which
		/// is how Flush tells it apart from Error and Warning.
		/// </summary>
		public enum LogType
		{
			Message		= 0x00000000,
			Warning		= 0x01000000,
			Error		= 0x02000000,
			Assertion	= 0x03000000,
		}

		public class Exception : System.Exception
		{
			public Exception()
			{
			}
		}

		/// <summary>
		/// Flags holds the LogType bits OR-ed with tag bits. StackFrame is frame 0 of StackTrace,
		/// the code that called the public Log or Assert method, and the file, line and method
		/// fields are read from it.
		/// </summary>
		public class LogMessage
		{
			public int			FileLineNumber;
			public string		FileName;
			public int			Flags;
			public string		Message;
			public string		MethodName;
			public string		ThreadName;
			public StackFrame	StackFrame;
			public StackTrace	StackTrace;
		}

		public abstract class Preferences
		{
			private static string filters;

			protected Preferences()
			{
			}

			static Preferences()
			{
				filters = string.Empty;
			}

			public static string Filters
			{
				get
				{
					return filters;
				}
			}
		}

		/// <summary>
		/// Holds one global progress state in static members. Every setter and Clear raises
		/// ProgressChange with a null sender, so listeners read the static properties again rather
		/// than event data.
		/// </summary>
		public class Progress
		{
			public Progress()
			{
			}

			public static event EventHandler ProgressChange;

			public static string Caption
			{
				get;
				private set;
			}

			public static float Current
			{
				get;
				private set;
			}

			public static bool IsProgressing
			{
				get;
				private set;
			}

			public static string Message
			{
				get;
				private set;
			}

			public static void Clear()
			{
				IsProgressing	= false;
				Caption			= string.Empty;
				Message			= string.Empty;
				Current			= 0f;

				OnProgressChange();
			}

			public static void SetProgress(float progress)
			{
				// Values are capped at 1 but not raised: 1.5 is stored as 1, and -0.2 stays -0.2.
				progress		= Mathf.Min(1f, progress);
				Current			= progress;
				IsProgressing	= true;

				OnProgressChange();
			}

			/// <summary>
			/// The longer overloads set Message, then Caption, and then call down to the shorter
			/// ones, so each call raises ProgressChange once, after every field is updated.
			/// </summary>
			public static void SetProgress(float progress, string message)
			{
				Message = message;
				SetProgress(progress);
			}

			public static void SetProgress(float progress, string message, string caption)
			{
				Caption = caption;
				SetProgress(progress, message);
			}

			private static void OnProgressChange()
			{
				if (ProgressChange != null)
				{
					ProgressChange(null, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Keeps the latest status and empire index for each player, keyed by SteamID, and raises
		/// ProgressChange with the new values on every SetProgress.
		/// </summary>
		public abstract class MultiplayerProgress
		{
			protected MultiplayerProgress()
			{
			}
            public delegate void ProgressChangeHandler(SteamID steamIDUser, int empireIndex, string status);
			public class UserProgress
			{
				public UserProgress()
				{
					this.SteamIDUser = SteamID.Zero;
					this.Status = string.Empty;
					this.EmpireIndex = -1;
				}

				public SteamID SteamIDUser { get; internal set; }
				public int EmpireIndex { get; internal set; }
				public string Status { get; internal set; }
			}

			/// <summary>
			/// A player is added on their first SetProgress and removed only by Clear.
			/// </summary>
			private static Dictionary<SteamID, UserProgress> users = new Dictionary<SteamID, UserProgress>();

			public static event ProgressChangeHandler ProgressChange;

			public static UserProgress[] UserProgresses
			{
				get
				{
					// Returns a fresh array, so callers may keep it while the dictionary changes.
					// The order follows the dictionary's enumeration.
					return System.Linq.Enumerable.ToArray(MultiplayerProgress.users.Values);
				}
			}

			public static void SetProgress(SteamID steamIDUser, int empireIndex, string status)
			{
				// When no entry exists yet, one is created with the ID set. Its default
				// EmpireIndex of -1 and empty Status are overwritten at once below.
				if (!users.ContainsKey(steamIDUser))
				{
					users.Add(steamIDUser, new UserProgress()
					{
						SteamIDUser = steamIDUser
					});
				}
				var userProgress = users[steamIDUser];
				userProgress.Status = status;
				userProgress.EmpireIndex = empireIndex;

				if (ProgressChange != null)
				{
					ProgressChange(steamIDUser, empireIndex, status);
				}
			}

			/// <summary>
			/// Raises no ProgressChange, unlike Progress.Clear, so listeners are not told that the
			/// players were dropped.
			/// </summary>
			public static void Clear()
			{
				users.Clear();
			}
		}

		#region Fields

		/// <summary>
		/// Maps each tag name to its single bit, given out in order of first use: the first tag
		/// gets 1, the second 2, the third 4, up to 24 tags.
		/// </summary>
		public static Dictionary<string, int>	TagsToFlagsCollection	= new Dictionary<string, int>();
		private static string[]					filters					= new string[0];
		/// <summary>
		/// The OR of the bits for the current Filters tags. Filter compares each message's flags
		/// against it.
		/// </summary>
		private static int						filterFlags				= 0;
		/// <summary>
		/// Filled by LogInternal and emptied by Flush on each application update, so listeners get
		/// messages one frame late, in call order.
		/// </summary>
		private static ConcurrentQueue<LogMessage> logMessagesQueue		= new ConcurrentQueue<LogMessage>();

		#endregion Fields

		#region Constructors

		static Diagnostics()
		{
			Diagnostics.BreakOnAssert	= true;
			Diagnostics.BreakOnError	= false;
			// Setting the property rather than the field also builds filterFlags, so the
			// preference tags are registered through ToFlag before any message tags.
			Diagnostics.Filters			= Preferences.Filters.Split(String.ExtendedSeparators);
			
			// Without this subscription nothing calls Flush, and queued messages would never reach
			// the listeners.
			Cyrotor.Unity.Framework.Application.OnApplicationUpdate += Diagnostics.Update;
		}

		#endregion Constructors

		#region Events

		public static event AssertionFailedEventHandler	AssertionFailed;
		public static event MessageLoggedEventHandler	MessageLogged;

		#endregion Events

		#region Properties

		public static bool BreakOnAssert
		{
			get;
			set;
		}

		public static bool BreakOnError
		{
			get;
			set;
		}

		public static string[] Filters
		{
			get
			{
				return filters;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				// The copy keeps later changes to the caller's array from going unseen in
				// filterFlags. Tags not seen before use up flag slots here.
				Diagnostics.filters = (string[])value.Clone();
				Diagnostics.filterFlags = Diagnostics.ToFlags(Diagnostics.filters);
			}
		}

        #endregion Properties

        #region Methods

        /// <summary>
        /// With neither ENABLE_DIAGNOSTICS nor UNITY_EDITOR defined, calls to these methods, and
        /// the evaluation of their arguments, are removed at compile time. The same holds for every
        /// Log, LogWarning and LogError overload.
        /// </summary>
        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Diagnostics.LogInternal((int)LogType.Assertion, string.Empty);
			}
		}

        /// <summary>
        /// Takes no condition, so every call records an assertion.
        /// </summary>
        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Assertion, message.ToString());
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			// An empty format throws, while a null format throws ArgumentNullException first; the
			// overloads below repeat this check.
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			Diagnostics.LogInternal((int)LogType.Assertion, string.Format(format, args));
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(bool condition, object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			if (!condition)
			{
				Diagnostics.LogInternal((int)LogType.Assertion, message.ToString());
			}
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(bool condition, string message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			if (!condition)
			{
				Diagnostics.LogInternal((int)LogType.Assertion, message);
			}
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(bool condition, string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			if (!condition)
			{
				Diagnostics.LogInternal((int)LogType.Assertion, string.Format(format, args));
			}
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(int flags, bool condition)
		{
			if (!condition)
			{
				// The mask keeps only the 24 tag bits, so a caller's flags can't change the
				// message type. For example, flags 0x05 give 0x03000005.
				Diagnostics.LogInternal((int)LogType.Assertion | (flags & 0x00FFFFFF), string.Empty);
			}
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(int flags, object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Assertion | (flags & 0x00FFFFFF), message.ToString());
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(int flags, string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			Diagnostics.LogInternal((int)LogType.Assertion | (flags & 0x00FFFFFF), string.Format(format, args));
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(int flags, bool condition, object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			if (!condition)
			{
				Diagnostics.LogInternal((int)LogType.Assertion | (flags & 0x00FFFFFF), message.ToString());
			}
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Assert(int flags, bool condition, string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			if (!condition)
			{
				Diagnostics.LogInternal((int)LogType.Assertion | (flags & 0x00FFFFFF), string.Format(format, args));
			}
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Log(object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Message, message.ToString());
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Log(string message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Message, message);
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Log(string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			Diagnostics.LogInternal((int)LogType.Message, string.Format(format, args));
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Log(int flags, object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Message | (flags & 0x00FFFFFF), message.ToString());
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void Log(int flags, string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			Diagnostics.LogInternal((int)LogType.Message | (flags & 0x00FFFFFF), string.Format(format, args));
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogError(object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Error, message.ToString());
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogError(string message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Error, message);
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogError(string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			Diagnostics.LogInternal((int)LogType.Error, string.Format(format, args));
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogError(int flags, object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Error | (flags & 0x00FFFFFF), message.ToString());
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogError(int flags, string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			Diagnostics.LogInternal((int)LogType.Error | (flags & 0x00FFFFFF), string.Format(format, args));
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogWarning(object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Warning, message.ToString());
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogWarning(string message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Warning, message);
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogWarning(string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			Diagnostics.LogInternal((int)LogType.Warning, string.Format(format, args));
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogWarning(int flags, object message)
		{
			if (message == null)
			{
				throw new System.ArgumentNullException("message", "The 'message' argument cannot be null.");
			}

			Diagnostics.LogInternal((int)LogType.Warning | (flags & 0x00FFFFFF), message.ToString());
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        public static void LogWarning(int flags, string format, params object[] args)
		{
			if (format == null)
			{
				throw new System.ArgumentNullException("format", "The 'format' argument cannot be null.");
			}
			if (format == string.Empty)
			{
				throw new System.ArgumentException("The 'format' argument cannot be null.", "format");
			}

			Diagnostics.LogInternal((int)LogType.Warning | (flags & 0x00FFFFFF), string.Format(format, args));
		}

		/// <summary>
		/// Null or empty tags give 0 and are not registered. A known tag returns its stored bit. A
		/// new tag gets the next free bit while fewer than 24 are registered: with 3 registered, it
		/// gets 1 &lt;&lt; 3 = 8.
		/// </summary>
		public static int ToFlag(string tag)
		{
			int result = 0;

			if (!string.IsNullOrEmpty(tag) && !Diagnostics.TagsToFlagsCollection.TryGetValue(tag, out result))
			{
				// The cap of 24 keeps every tag bit inside 0x00FFFFFF, clear of the LogType bits.
				// A 25th new tag is reported to the Unity console and yields 0, so messages with
				// it carry no tag bit.
				if (Diagnostics.TagsToFlagsCollection.Count < 24)
				{
					result = 1 << Diagnostics.TagsToFlagsCollection.Count;

					Diagnostics.TagsToFlagsCollection.Add(tag, result);
				}
				else
				{
					UnityEngine.Debug.LogError("The diagnostics are unable to register the new flag <" + tag + "> because the internal limit of 24 flags has been reached.");
				}
			}

			return result;
		}

		/// <summary>
		/// ORs the bits of all the tags, registering any new ones along the way. A null array gives
		/// 0, as does one made only of empty tags.
		/// </summary>
		public static int ToFlags(params string[] tags)
		{
			int result = 0;
			
			if (tags != null)
			{
				for (int i = 0; i < tags.Length; i++)
				{
					result |= Diagnostics.ToFlag(tags[i]);
				}
			}

			return result;
		}

		/// <summary>
		/// Runs until the queue is empty, including messages queued by listeners during this call.
		/// An exception in a listener stops the loop and leaves the rest queued for the next
		/// update.
		/// </summary>
		public static void Flush()
		{
			while (logMessagesQueue.Count > 0)
			{
				var logMessage = logMessagesQueue.Dequeue();

				int flags = logMessage.Flags;

				// Tag bits from class attributes are added here, not when the message is logged,
				// so a message's flags grow when it is dispatched.
				Diagnostics.RetrieveAttributesAndFlagsFromStack(ref flags, logMessage.StackFrame);

				logMessage.Flags = flags;

				// Assertions skip Filter, so filter tags never hide them.
				if ((logMessage.Flags & (int)LogType.Assertion) == (int)LogType.Assertion)
				{
					if (Diagnostics.AssertionFailed != null)
					{
						Diagnostics.AssertionFailed(logMessage);
					}
				}
				else
				{
					// Filter returns true when the message must be dropped.
					if (!Diagnostics.Filter(logMessage.Flags))
					{
						if (Diagnostics.MessageLogged != null)
						{
							Diagnostics.MessageLogged(logMessage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false, which keeps the message, when any of the top four bits is set. Otherwise
		/// it drops the message if it shares a tag bit with filterFlags: with filterFlags 0x6 and
		/// message flags 0x01000002, the message is dropped.
		/// </summary>
		private static bool Filter(int flags)
		{
			if ((flags & 0xF0000000) != 0)
			{
				return false;
			}

			return (flags & Diagnostics.filterFlags) != 0;
		}

        [System.Diagnostics.Conditional("ENABLE_DIAGNOSTICS"), Conditional("UNITY_EDITOR")]
        private static void LogInternal(int flags, string message)
		{
			// The exact match means only untagged errors and assertions are echoed to the Unity
			// console at once; tagged ones reach only the listeners.
			if (flags == (int)LogType.Error)
			{
				UnityEngine.Debug.LogError(message);
			}

			if (flags == (int)LogType.Assertion)
			{
				UnityEngine.Debug.LogError(message);
			}

            LogMessage logMessage = new LogMessage();
            logMessage.Message = message;

            // Skipping two frames passes over this method and the public overload that called it,
            // so frame 0 is the user's code. The true argument asks for file names and line
            // numbers, which exist only where debug symbols are present.
            logMessage.StackTrace = new StackTrace(2, true);
            logMessage.StackFrame = logMessage.StackTrace.GetFrame(0);
            logMessage.ThreadName = System.Threading.Thread.CurrentThread.Name;
            logMessage.FileName = logMessage.StackFrame.GetFileName();
            logMessage.FileLineNumber = logMessage.StackFrame.GetFileLineNumber();
            logMessage.MethodName = logMessage.StackFrame.GetMethod().Name;

			logMessage.Flags = flags;

			Diagnostics.logMessagesQueue.Enqueue(logMessage);
		}

		private static void RetrieveAttributesAndFlagsFromStack(ref int flags, StackFrame stackFrame)
		{
			if (stackFrame == null)
			{
				throw new InvalidOperationException("Invalid null stack frame.");
			}

			// The first type read is the outermost type enclosing the method's declaring class.
			// The loop then goes up that type's base types, taking each one's outermost enclosing
			// type, until the chain ends in null.
			for (var type = Diagnostics.RetrieveAttributesDeclaringType(stackFrame.GetMethod().DeclaringType); type != null; type = Diagnostics.RetrieveAttributesDeclaringType(type.BaseType))
			{
				TagAttribute[] tagAttributes = (TagAttribute[])Attribute.GetCustomAttributes(type, typeof(TagAttribute));
				for (int i = 0; i < tagAttributes.Length; i++)
				{
					flags |= ToFlag(tagAttributes[i].Name);
				}
			}
		}

		/// <summary>
		/// Follows DeclaringType outward until a top-level type is reached. For a class nested in
		/// another, it returns the outer class; a null input returns null.
		/// </summary>
		private static Type RetrieveAttributesDeclaringType(Type type)
		{
			if (type != null)
			{
				while (type.DeclaringType != null)
				{
					type = type.DeclaringType;
				}
			}

			return type;
		}

		/// <summary>
		/// Runs on each Unity framework application update, through the subscription made in the
		/// static constructor.
		/// </summary>
		private static void Update()
		{
			Diagnostics.Flush();
		}

		#endregion Methods
	}
}
