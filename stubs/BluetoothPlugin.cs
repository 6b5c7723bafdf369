// Stand-in for the mobile players' Bluetooth plug-in: no device is behind it.
using System.Collections;
using UnityEngine;

public class BluetoothPlugin
{
    public IEnumerator DoDisconnect()
    {
        Debug.Log("Bluetooth: disconnected");
        yield break;
    }
}
