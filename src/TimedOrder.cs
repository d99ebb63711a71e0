using UnityEngine;
/// <summary>
/// Counts down from a "k" key release and then clears the company's defend flag once; a second
/// release before expiry does not reset the timer, one after it starts a new countdown.
/// </summary>
public class TimedOrder : MonoBehaviour
{
	public CompanyAI ai;
	private float timer;
	private bool Started;

	public float TimeToOrder = 30f;
	private void Start()
	{
	}
	private void Update()
	{
		if (Input.GetKeyUp("k"))
		{
			Started = true;
		}
		if (Started)
		{
			timer += Time.deltaTime;
			if (timer >= this.TimeToOrder)
			{
				Started = false;
				timer = 0f;
				this.ai.Defend = false;
			}
		}
	}
}
