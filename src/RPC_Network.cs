/*
 * Holds the last RPC_Network to wake in a static instance. SetAsServer sets and logs its server
 * flag.
 */
using UnityEngine;

public class RPC_Network : MonoBehaviour
{
    public static RPC_Network instance;
    public bool isServer;

    void Awake()
    {
        instance = this;
    }

    public void SetAsServer(bool server)
    {
        isServer = server;
        Debug.Log("RPC_Network server: " + server);
    }
}
