/*
 * Fitting kinds with explicit codes: FP_Undefined at -1 and the rest 0 to 9.
 */
namespace ObroLix.HELPERS
{
	internal enum FITTYPE
	{
		FP_Undefined = -1,
		FP_Elbow = 0,
		FP_Tee = 1,
		FP_Cross = 2,
		FP_Coupling = 3,
		FP_Cap = 4,
		FP_OLetPerp = 5,
		FP_OLetAdjust = 6,
		FP_Wye = 7,
		FP_Valve = 8,
		FIT_Flange = 9
    }
}
