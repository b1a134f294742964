/// <summary>
/// Which edition's store items SmartIAPListener handles.
/// </summary>
public enum InAPPCompany
{
	Supercricket,
	Free
}
