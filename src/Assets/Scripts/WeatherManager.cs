/*
 * Switches the rain and wind objects to match a weather number; any number other than 1 to 3 gives
 * clear weather. Each windy setting draws a new random unit wind direction.
 */
using UnityEngine;

// Weather types: 0 clear, 1 rain, 2 wind, 3 rain and wind.
public class WeatherManager : MonoBehaviour {

	public GameObject rain;
	public GameObject wind;
	public Vector2 windDir;

	public void SetWeatherTypeByNumber (int n) {
		rain.SetActive (n == 1 || n == 3);
		wind.SetActive (n == 2 || n == 3);
		if (wind.activeSelf) {
			windDir = Quaternion.Euler (0f, 0f, Random.Range (0f, 360f)) * Vector2.up;
		}
	}

	public bool IsRaining () {
		return rain.activeSelf;
	}
}
