/*
 * Pairs a calculated form type group with a form type the user specified.
 */
using Elements;
using BradeLia.Common.Enumerations;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	internal interface IFormTypeOverride
	{
		FormTypeGroup CalculatedFormType { get; }
		FormType UserSpecifiedFormType { get; }
	}
}
