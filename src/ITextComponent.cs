/// <summary>
/// Requires implementers to expose a string text property that can be both read and written.
/// </summary>
public interface ITextComponent {
	string text { get; set; }
}
