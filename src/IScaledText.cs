/// <summary>
/// Declares one parameterless method, ScaleText, which every implementer must provide.
/// </summary>
public interface IScaledText {
	void ScaleText();
}
