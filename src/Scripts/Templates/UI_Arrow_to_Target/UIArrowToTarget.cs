/*
 * Points an arrow from the local player toward a target set through ChangeTarget. With
 * needBeVisible off, the arrow image shows while the squared distance to the target exceeds
 * showDistance. With it on, the image shows only while the target's ObjectIsVisible reports it
 * unseen. SkullIcon shows for a dead target creature and is kept upright.
 */
using UnityEngine;

public class UIArrowToTarget : MonoBehaviour {
       
    //Internal variables
    GameObject image;
	CharacterPhotonController networkCharacter;
    //Public variables
    public bool needBeVisible;
    Transform target;
    ObjectIsVisible targetObjectOIV { get { return target?target.GetComponent<ObjectIsVisible>():null; } }
    Transform characterTransform { get { return GameManager.Instance.Player_Mine()?GameManager.Instance.Player_Mine().transform:null; } }
	public GameObject SkullIcon;
	/// <summary>
	/// Compared against squared distance, so 1.5 means about 1.22 units.
	/// </summary>
	float showDistance = 1.5f;

	void Start()
	{
		image = GetComponentInChildren<SpriteRenderer>().gameObject;
	}

    public void ChangeTarget(Transform target, bool needBeVisible = false, float showDistance = 1.5f)
    {
        this.target = target;
        this.needBeVisible = needBeVisible;
		this.showDistance = showDistance;
	}

	void Update()
	{
        if (! characterTransform) return;

		// Needing visibility without an ObjectIsVisible on the target falls to the else branch and
		// hides the arrow.
		if ((!needBeVisible || (targetObjectOIV && targetObjectOIV.visible == false)) && target)
		{
                transform.position = characterTransform.position;
				
				if (!needBeVisible)
					image.SetActive((transform.position - target.position).sqrMagnitude > showDistance);
				else
					image.SetActive(!targetObjectOIV.visible);

				// A hidden arrow also hides the skull and skips rotation.
				if (!image.activeInHierarchy)
                {
					if (SkullIcon && SkullIcon.activeInHierarchy) 
                        SkullIcon.SetActive(false);
                    return;
                }

                Vector3 relativePosition = target.position - transform.position;
				float angle = Mathf.Atan2(relativePosition.y, relativePosition.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

				if(target.GetComponent<Creature>() && SkullIcon)
				{
					SkullIcon.SetActive(!target.GetComponent<Creature>().alive);
					// Resets the skull's rotation so it stays upright while the arrow turns.
					if (SkullIcon.activeInHierarchy)
						SkullIcon.transform.rotation = Quaternion.identity;
				}
		}
		else
			if (image.activeInHierarchy) image.SetActive(false);
	}
}
