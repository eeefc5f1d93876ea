/*
 * Holds a static tutorial picture; Play and Stop do nothing.
 */
using UnityEngine;
using UnityEngine.UI;


public class TIA_SimpleController : TutorialImageModuleController 
{
    public Image TutorialPicture;

	public override void Play()
    {

    }

	public override void Stop()
    {

    }

}
