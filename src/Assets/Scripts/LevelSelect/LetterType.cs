/// <summary>
/// The letters of a quote: None, A to Z, then the punctuation and the wild letter.
/// </summary>
public enum LetterType
{
	None = 0,
	A, B, C, D, E, F, G, H, I, J, K, L, M,
	N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	Comma,
	Apostrophe,
	Period,
	Dash,
	Wild
}
