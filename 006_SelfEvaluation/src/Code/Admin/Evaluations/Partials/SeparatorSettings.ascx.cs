/*
 * Holds the separator object for its settings control, and OnLoad adds nothing beyond the base
 * behaviour.
 */
namespace SelfEvaluation.Forms.Partials
{
	using System;
	using System.Web.UI;
	using SelfEvaluation.Domain.Entities.FormObjects;

	public class SeparatorSettings : UserControl
	{
		public SeparatorObject ViewModel { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
	}
}
