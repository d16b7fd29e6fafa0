/// <summary>
/// Serializable record of one level's name, image and purchase details.
/// </summary>
[System.Serializable]
public class Level
{
    public string levelName;
    public string ImageName;
    public bool isPaid;
    public string purchaseId;
}
