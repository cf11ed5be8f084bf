// Stand-in for the HeavyDutyInspector editor attributes: inspector layout only, nothing read at run time.
using System;

namespace HeavyDutyInspector {
	public enum Style { Box }
	public enum Alignment { Left }
	public enum ColorEnum { White, Red, Green, Blue, Yellow, Cyan }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class ComplexHeaderAttribute : Attribute {
		/// <summary>
		/// The arguments are dropped in this stub, while the library keeps them to lay out the
		/// inspector.
		/// </summary>
		public ComplexHeaderAttribute(string text, Style style, Alignment alignment, ColorEnum textColor, ColorEnum backgroundColor) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HideConditionalAttribute : Attribute {
		public HideConditionalAttribute(string conditionMember) { }
		public HideConditionalAttribute(string conditionMember, bool value) { }
		public HideConditionalAttribute(string conditionMember, params int[] enumValues) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class ReorderableListAttribute : Attribute {
		public ReorderableListAttribute(bool doubleClickToEdit, bool useNamedMonoBehaviourDrawer) { }
	}
}
