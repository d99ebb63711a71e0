using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Oc room.
/// </summary>
public class OCRoom : MonoBehaviour {
	

	/// <summary>
	/// The Player.
	/// </summary>
	public Transform Player;


	/// <summary>
	/// Is player is in room?
	/// </summary>
	public bool PlayerPresent;

	/// <summary>
	/// The partners.
	/// </summary>
	public OCRoom[] Partners;

	/// <summary>
	/// The last player present state?
	/// </summary>
	private bool last;

	/// <summary>
	/// The startvis.
	/// </summary>
	private bool Startvis;

	/// <summary>
	/// The visible.
	/// </summary>
	public GameObject[] Visible;

	/// <summary>
	/// The not visible.
	/// </summary>
	public GameObject[] NotVisible;

	/// <summary>
	/// The visible.
	/// </summary>
	private List <Renderer> visible;

	/// <summary>
	/// The notvisible.
	/// </summary>
	private List <Renderer> notvisible;


	/// <summary>
	/// Renderers are gathered once here, so children added later are never toggled.
	/// </summary>
	void Start ()
	{
		// Forces one initial apply, so the renderers are set correctly before the player first
		// moves.
		Startvis = true;
		visible = new List<Renderer> ();
		notvisible = new List<Renderer> ();
		for (int i= 0; i<Visible.Length ; i ++)
			{
				Renderer[] renders;
				renders = Visible[i].GetComponentsInChildren<Renderer>();
				for (int n= 0; n < renders.Length; n++)
					{
						visible.Add(renders[n]);
					}
			}

		for (int i= 0; i<NotVisible.Length ; i ++)
			{
				Renderer[] renders = NotVisible[i].GetComponentsInChildren<Renderer>();
				for (int n= 0; n < renders.Length; n++)
					{
						notvisible.Add(renders[n]);
					}
			}
	}

	void Update()
	{
		bool other = false;

		if (Partners.Length > 0)
			for (int i = 0; i < Partners.Length; i ++)
				if (Partners[i].PlayerPresent)
					other = true;


		// While any partner room holds the player, this room leaves its renderers as they are and
		// does not record the change. When that ends, the next frame applies the current state.
		if (!other)
			if (Startvis || PlayerPresent != last)
				{
					Startvis = false;
					last = PlayerPresent;
					if (PlayerPresent)
						{
							PlayerEnter();
						}
						else
						{
							PlayerExit();
						}
				}
	}

	/// <summary>
	/// Players the exit.
	/// </summary>
	void PlayerExit()
	{
		for (int i = 0; i < visible.Count ; i ++)
			{
				visible[i].enabled = false;
			}

		for (int i = 0; i < notvisible.Count ; i ++)
			{
				notvisible[i].enabled = true;
			}
	}

	/// <summary>
	/// Players the enter.
	/// </summary>
	void PlayerEnter()
	{
		for (int i = 0; i < visible.Count ; i ++)
			{
				visible[i].enabled = true;
			}
			
		for (int i = 0; i < notvisible.Count ; i ++)
			{
				notvisible[i].enabled = false;
			}
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerEnter (Collider other)
	{
		// Only the assigned Player transform counts; other colliders entering are ignored.
		if (other.transform == Player)
			{
				PlayerPresent = true;
			}
	}

	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerExit (Collider other)
	{
		if (other.transform == Player)
			{
				PlayerPresent = false;
			}
	}
}
