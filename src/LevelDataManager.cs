/*
 * Holds per-level tuning set in the Inspector: gravity, player gravity and jump multipliers,
 * sideways and dash lerp factors, camera position and size, and the level's pickups, bails and
 * move limits. It has no behaviour of its own.
 */
using UnityEngine;

using System.Security.Cryptography;

public class LevelDataManager : MonoBehaviour
{
	[Tooltip("Affects ball and scales players")]
	public float gravity;
	[Tooltip("Multiplies the players  current jump height. Set to 1 for no difference")]
	public float playerGravityMultiplier = 1.0f;
	public float playerJumpMultiplier = 1.0f;

	public float sidewaysDampenLerp = 0.8f;
	public float dashSlowdownLerp = 0.7f;

	public Transform cameraPos;
	public float cameraSize;

	public Pickup[] singlePickups;

	public TargetDamager[] bails;

	public MoveLimits[] moveLimits;

	void Start ()
	{
	}
	void Update ()
	{
	}
}
