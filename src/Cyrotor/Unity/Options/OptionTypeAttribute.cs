/*
 * Attributes that mark a property as a user option and describe the control that edits it. Option
 * reads them during reflection: Latent decides whether writes are buffered until Commit, and
 * Priority is the sort key. The marker attribute makes Option look for a Check method. Subclasses
 * add control-specific settings such as slider bounds or drop-list items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Unity.Options
{
	/// <summary>
	/// Base of every option kind; the title must be non-empty. Category, Default, Latent and
	/// Priority are optional named arguments.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public abstract class OptionTypeAttribute : Attribute
	{
		#region Constructors

		public OptionTypeAttribute(string title)
		{
			Diagnostics.Assert(!string.IsNullOrEmpty(title));
			this.Title = title;
		}
		#endregion

		#region Properties
		public string Category { get; set; }

		public object Default { get; set; }

		public bool Latent { get; set; }

		public int Priority { get; set; }

		public string Title { get; private set; }
		#endregion
	}

	/// <summary>
	/// Marker only: its presence makes Option look up a method named Check plus the property name
	/// on the provider.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class OptionTypeConstrainedAttribute : Attribute
	{
	}

	public class OptionTypeDropListAttribute : OptionTypeAttribute
	{
		#region Constructors
		/// <summary>
		/// When items are given they are split on String.Separators; otherwise Items stays null
		/// unless set as a named argument.
		/// </summary>
		public OptionTypeDropListAttribute(string title, string items = null)
			: base(title)
		{
			if (!string.IsNullOrEmpty(items))
			{
				this.Items = items.Split(String.Separators);
			}
		}
		#endregion
	
		#region Properties

		public virtual string[] Items { get; set; }

		#endregion
	}

	public class OptionTypeKeyMappingAttribute : OptionTypeAttribute
	{
		#region Constructors
		public OptionTypeKeyMappingAttribute(string title)
			: base(title)
		{
			this.MaxLength = -1;
			this.ValidChars = null;
		}
		#endregion
	
		#region Properties
		public int MaxLength { get; set; }

		public string ValidChars { get; set; }

		#endregion
	}

	public class OptionTypeResolutionsDroplistAttribute : OptionTypeDropListAttribute
	{
		#region Constructors
		private const int MinimumWidth = 1280;
		private const int MinimumHeight = 720;

		public OptionTypeResolutionsDroplistAttribute(string title)
			: base(title, null)
		{
		}

		/// <summary>
		/// Runs once per type load, filling the shared list with modes of at least 1280 by 720.
		/// </summary>
		static OptionTypeResolutionsDroplistAttribute()
		{
			Reset(MinimumWidth, MinimumHeight);
		}
		#endregion
		
		#region Fields
		private static string[] resolutions;
		#endregion
		
		#region Properties

		/// <summary>
		/// Every instance returns the same static list, and assignments are ignored, so the list
		/// only changes through Reset.
		/// </summary>
		public override string[] Items { get { return resolutions; } set { } }

		#endregion
		
		#region Methods

		/// <summary>
		/// Rebuilds the list from Screen.resolutions, skipping modes narrower or shorter than the
		/// minimums; the defaults of 0 keep every mode. A 1920 by 1080 mode at 60 Hz becomes
		/// "1920x1080 (60)". Identical strings are added once.
		/// </summary>
		public static void Reset(int minimumWidth = 0, int minimumHeight = 0)
		{
			List<string> filteredResolutions = new List<string>();
			foreach (Resolution r in Screen.resolutions)
			{
				if (r.width < minimumWidth) { continue; }
				if (r.height < minimumHeight) { continue; }
				string item = string.Format("{0}x{1} ({2})", r.width, r.height, r.refreshRate);
				if (!filteredResolutions.Contains(item))
				{
					filteredResolutions.Add(item);
				}
			}
			resolutions = filteredResolutions.ToArray();
		}
		#endregion
	}

	public class OptionTypeSliderAttribute : OptionTypeAttribute
	{
		#region Constructors
		/// <summary>
		/// Defaults give a range of 0 to 1 in steps of 0.1 unless overridden by named arguments.
		/// </summary>
		public OptionTypeSliderAttribute(string title)
			: base(title)
		{
			this.MinValue = 0f;
			this.MaxValue = 1f;
			this.Increment = 0.1f;
		}
		#endregion
	
		#region Properties

		public float MaxValue { get; set; }

		public float MinValue { get; set; }

		public float Increment { get; set; }

		#endregion
	}

	public class OptionTypeTextfieldAttribute : OptionTypeAttribute
	{
		#region Constructors
		public OptionTypeTextfieldAttribute(string title)
			: base(title)
		{
			this.MaxLength = -1;
			this.ValidChars = null;
		}
		#endregion
	
		#region Properties
		public int MaxLength { get; set; }

		public string ValidChars { get; set; }

		#endregion
	}

	public class OptionTypeToggleAttribute : OptionTypeAttribute
	{
		#region Constructors
		public OptionTypeToggleAttribute(string title) : base(title)
		{
		}
		#endregion

		#region Properties
		public string Group { get; set; }
		#endregion
	}
}
