/*
 * Adds nothing to Objective and behaves exactly like its base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileClearObjective : Objective
{

}
