// Stand-in for Unity's inspector attributes (UnityEngine): Range, Tooltip, Header.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute {
		/// <summary>
		/// These constructors drop their arguments, while Unity's attributes keep them in public
		/// readonly fields.
		/// </summary>
		public RangeAttribute (float min, float max) {
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute {
		public TooltipAttribute (string tooltip) {
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute {
		public HeaderAttribute (string header) {
		}
	}
}
