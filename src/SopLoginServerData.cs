/*
 * Holds one login server's IP address and port; the empty constructor gives empty IP and port 0.
 */
using System.Security;
using System.Security.Cryptography;

public class SopLoginServerData {
	public string IPAddress;
	public int Port;
	
	public SopLoginServerData(string pIp, int pPort) {
		IPAddress = pIp;
		Port = pPort;
	}

	public SopLoginServerData() {
		IPAddress = string.Empty;
		Port = 0;
	}
}
