/// <summary>
/// Interface with a single read-only flag, isSingletonObject, for implementers to report.
/// </summary>
internal interface ISingletonMonoBehaviour
{
	bool isSingletonObject { get; }
}
