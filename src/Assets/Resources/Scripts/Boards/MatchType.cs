/// <summary>
/// The shapes of a match. The line matches that GridEvaluator finds (Mini3Vert ... TripleTri9Horz) are the same values
/// as the shapes that Match.MatchValues, Match.MatchAwards and the award code know (VThree ... HNine).
/// </summary>
public enum MatchType
{
	None = 0,
	HThree,
	VThree,
	HFour,
	VFour,
	HFive,
	VFive,
	ShapeL,
	HorzT,
	VertT,
	BoxFour,
	FiveT,
	Special,
	HSix,
	VSix,
	HSeven,
	VSeven,
	HEight,
	VEight,
	HNine,
	VNine,
	ShapeU,
	ShapeI,

	Mini3Horz = HThree,
	Mini3Vert = VThree,
	Small4Horz = HFour,
	Small4Vert = VFour,
	Med5Horz = HFive,
	Med5Vert = VFive,
	Arrow6Horz = HSix,
	Arrow6Vert = VSix,
	DoubleArrow7Horz = HSeven,
	DoubleArrow7Vert = VSeven,
	DoubleTri8Horz = HEight,
	DoubleTri8Vert = VEight,
	TripleTri9Horz = HNine,
	TripleTri9Vert = VNine
}
