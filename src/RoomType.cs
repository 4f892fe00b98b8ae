public enum RoomType
{
    Start,
    Normal,
    Boss,
    Treasure,
    Shop,
    Secret
}
