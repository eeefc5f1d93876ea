/// <summary>
/// The styles in which a TypeSetter sets its letters: LetterCard sets each letter as a letter tile on a card.
/// </summary>
public enum TypeSetterStyle
{
	LetterCard
}
