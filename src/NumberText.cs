/*
 * Animates a displayed integer toward a target value over timeToReachTarget seconds. SetNumber
 * stores the start value, resets the timer and enables the component. Update then interpolates
 * linearly, rewrites the sibling TextAccessor each frame and disables itself on arrival. Counting
 * sounds play while in motion and the arrival sound plays once at the end.
 */
using UnityEngine;

[RequireComponent(typeof(TextAccessor))]
public class NumberText : MonoBehaviour {
	public float timeToReachTarget;
	public string textPrefix;

	public string soundCounting;
	public string soundArrival;
	public float soundRate;

	TextAccessor text;

	float targetNumber;
	float currentNumber;

	float oldCurrentNumber; // A modifier of current number for moveTo feature

	float stateTime;
	float soundUpdateRate;
	void Awake()
	{
		text = GetComponent<TextAccessor>();
	}
	public void SetNumber(int number, float newTimeToReachTotal)
	{
		timeToReachTarget = newTimeToReachTotal;
		SetNumber (number);
	}

	public void SetNumber(int number, bool force)
	{
		if (force)
		{
			// Setting both values equal makes Update skip its animation branch, so the text jumps
			// straight to the number.
			currentNumber = number;
			targetNumber = number;
			UpdateText();
		}
		else
		{
			SetNumber(number);
		}
	}

	public void SetNumber(int number)
	{
		targetNumber = number;

		// Interpolation restarts from wherever the display is now, so a retarget mid-count
		// continues smoothly.
		oldCurrentNumber = currentNumber;
		stateTime = 0;

		enabled = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		stateTime += Time.deltaTime;

		if (currentNumber != targetNumber)
		{
			soundUpdateRate += Time.deltaTime * soundRate;

			if (stateTime >= timeToReachTarget)
			{
				stateTime = timeToReachTarget;
				currentNumber = targetNumber;
				enabled = false;
			}
			else
			{
				// Example: start 10, target 30, 0.5 of 2 seconds gives 10 + 20 × 0.25 = 15.
				currentNumber = oldCurrentNumber + ((targetNumber - oldCurrentNumber) * (stateTime / timeToReachTarget));
			}

			UpdateText();

			if (enabled)
			{
				if (soundUpdateRate >= 1.0f)
				{
					if (soundCounting.Length > 0)
					{
						SoundManager.sInst.PlaySound(soundCounting);
					}

					// Keeps the fractional remainder (1.3 becomes 0.3) so ticks stay evenly spaced
					// at soundRate per second.
					soundUpdateRate = soundUpdateRate % 1;
				}
			}
			else
			{
				// Play the arrival sound 
				if (soundArrival.Length > 0)
				{
					SoundManager.sInst.PlaySound(soundArrival);
				}
			}
		}
	}

	void UpdateText()
	{
		if (textPrefix.Length > 0)
		{
			text.text = Localization.GetText(textPrefix);
		}
		else
		{
			text.text = string.Empty;
		}
		
		// The cast truncates, so 14.9 shows as 14.
		text.text += ((int)currentNumber).ToString();
	}
}
