/// <summary>
/// Encryption modes; DatagramEncryption has the explicit value 10.
/// </summary>
public enum EncryptionMode
{
    PayloadEncryption,
    DatagramEncryption = 10
}
