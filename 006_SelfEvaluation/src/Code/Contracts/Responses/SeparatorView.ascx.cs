/*
 * Displays a separator form object. SetFormObject stores the object, ParseSubmittedValues returns
 * an empty list because a separator collects no input, CssClass picks the box class by Mode, and
 * ObjectBoxStyles sets the bottom margin from the object's properties.
 */
namespace SelfEvaluation.Forms.Partials
{
	using System.Collections.Generic;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Domain.Entities;
	using Domain.Entities.FormObjects;
	using Helpers;

	public class SeparatorView : StaticFormObjectViewBase
	{
		public SeparatorObject ViewModel { get; set; }

		// because the base class is so generic, this interface member
		// makes sure it's always typed to the proper subclass type
		public override void SetFormObject(IFormObject formObject)
		{
			// An object of any other type leaves ViewModel unchanged.
			if (formObject is SeparatorObject)
				ViewModel = (SeparatorObject) formObject;
		}

		public List<ResponseValue> ParseSubmittedValues()
		{
			var responseValues = new List<ResponseValue>();

			return responseValues;
		}

		/// <summary>
		/// Build mode shows "separator-box", while View and Edit use "separator-box-hidden". Any
		/// other mode keeps the default visible class.
		/// </summary>
		protected string CssClass()
		{
			var cssClass = "separator-box";

			if (Mode == FormObjectMode.Build)
			{
				cssClass = "separator-box";
			}
			else if (Mode == FormObjectMode.View)
			{
				cssClass = "separator-box-hidden";
			}
			else if (Mode == FormObjectMode.Edit)
			{
				cssClass = "separator-box-hidden";
			}

			return cssClass;
		}

		/// <summary>
		/// For example, a BottomMargin of 20 yields "margin-bottom: 20px;".
		/// </summary>
		protected string ObjectBoxStyles()
		{
			var styles = string.Empty;
			styles = string.Format("margin-bottom: {0}px;",
				ViewModel.Properties.BottomMargin);
			return styles;
		}
	}
}
