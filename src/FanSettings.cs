/*
 * Holds fan-related tuning values in a shared settings asset. The two static helpers sample its
 * ticket and merch curves at a money amount, and Tour multiplies that value into attendance and
 * merch-buyer counts.
 */
using UnityEngine;

public class FanSettings : ScriptableSingleton<FanSettings>
{
    public int HomeTownStartingFans = 50;
    public AnimationCurve tickets;
    public AnimationCurve merch;
    public int FatigueAttendanceMin;
    public int FatigueDecayMin;


    public static float WhoCanAffordTickets(float money)
    {
        return FanSettings.Instance.tickets.Evaluate(money);
    }

    public static float WhoCanAffordMerch(float money)
    {
        return FanSettings.Instance.merch.Evaluate(money);
    }
}
