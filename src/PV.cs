/*
 * Holds shared static vectors and WaitForSeconds instances that coroutines across the game reuse,
 * so yields like PV.P3 and PV.P5 don't allocate a new wait object each time. One WaitForSeconds
 * can be yielded by many coroutines, since each yield times itself from that moment.
 */
using UnityEngine;

public class PV : MonoBehaviour
{
	// VECTOR
	public static Vector3 V_0_0_0 = new Vector3(0f, 0f, 0f);
	public static Vector3 V_0_90_0 = new Vector3(0f, 90f, 0f);
	public static Vector3 V_0_M90_0 = new Vector3(0f, -90f, 0f);
    public static Vector3 V_0_180_0 = new Vector3(0f, 180f, 0f);
	public static Vector3 V_P5 = new Vector3(0f, 0.5f, 0f);
	public static Vector3 V_M1 = new Vector3(-1f, 0f, 0f);
	public static Vector3 V_0_0_M1 = new Vector3(0f, 0f, -1f);
    public static Vector3 V_1 = new Vector3(1f, 0f, 0f);
    public static Vector3 V_0_0_1 = new Vector3(0f, 0f, 1f);
    public static Vector3 V_0_1_1 = new Vector3(0f, 1f, 1f);
	public static Vector3 V_1_1_1 = new Vector3(1f, 1f, 1f);
    public static Vector3 V_2_2_2 = new Vector3(2f, 2f, 2f);
	public static Vector3 V_3_3_3 = new Vector3(3f, 3f, 3f);
    public static Vector3 V_7P12_P6_M6P42 = new Vector3(-7.12f, 0.576f, -6.42f);
    public static Vector3 V_7P12_1P5_M6P42 = new Vector3(-7.5f, 1.1f, -6.09f);
    public static Vector3 VECTOR_1_P3 = new Vector3(1.3f, 1.3f, 1.3f);

	// WFS
    public static WaitForSeconds P2 = new WaitForSeconds(0.2f);
	public static WaitForSeconds P3 = new WaitForSeconds(0.3f);
	public static WaitForSeconds P5 = new WaitForSeconds(0.5f);
	public static WaitForSeconds S1 = new WaitForSeconds(1f);
}
