/*
 * Serializable DataFile holding an access key pair plus development and production bucket names.
 */
using UnityEngine;

[System.Serializable]
public class AmazonLoginData : DataFile
{
    //----------------------------------------------------------------
	public string AccessKey;
    public string SecretKey;
	public string DevBucket;
	public string ProdBucket;

}
