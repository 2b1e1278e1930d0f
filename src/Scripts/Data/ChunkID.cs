/// <summary>
/// Numbers the chunks from 1, so the default value 0 matches no member.
/// </summary>
public enum ChunkID
{
    Chunk1 = 1,
    Chunk2 = 2,
    Chunk3 = 3
}
