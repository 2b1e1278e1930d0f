/*
 * Tracks which of three cycling ground chunks the kicked ball is over, and reports ground contact.
 * Each frame while SoccerKick.Kick is set, DetectGround raycasts down. Moving onto a different
 * chunk calls GoForward on the chunk being left. Finding no ground while the ball moves backward
 * calls StepBack on the chunk before the current one in the cycle 1→2→3→1. The collision callbacks
 * set SoccerKick.StayOnGround and play a sound and a pooled effect on impact. Retry resets
 * tracking to chunk 1.
 */
using UnityEngine;
using static EffectPool;

public class SoccerCollision : MonoBehaviour
{
    [SerializeField]
    private LayerMask _layerMask;
    [SerializeField]
    private ChunkData _chunkData1;
    [SerializeField]
    private ChunkData _chunkData2;
    [SerializeField]
    private ChunkData _chunkData3;

    /// <summary>
    /// This is the chunk the ball was last over. It starts, and is reset to, _chunkData1.
    /// </summary>
    private ChunkData _currentChunkData;
    /// <summary>
    /// This is recomputed each kicked frame from the z velocity and may be replaced by GoForward's
    /// result. While false with no ground below, the tracked chunk steps back.
    /// </summary>
    private bool _stepBack;
    private Rigidbody _rig;
    /// <summary>
    /// This is the speed that maps to volume 1, so speed 25 gives 0.5; faster impacts give values
    /// above 1.
    /// </summary>
    private float _maxPowerToAudio = 50;
    private string _audioType = "FX";

    // Start is called before the first frame update
    void Start()
    {
        _rig = GetComponent<Rigidbody>();
        _currentChunkData = _chunkData1;
    }

    // Update is called once per frame
    void Update()
    {
        DetectGround();
    }

    private void DetectGround()
    {
        if (GameManager.instance.SoccerKick.Kick)
        {
            Ray soccerDown = new Ray(transform.position, Vector3.down);

            _stepBack = _rig.velocity.z >= 0;
            // Triggers are ignored, and only layers in _layerMask count as ground.
            if (Physics.Raycast(soccerDown, out RaycastHit hit, 10000f, _layerMask, QueryTriggerInteraction.Ignore))
            {
                // The hit object or one of its parents must carry ChunkData.
                if (_currentChunkData.ID != hit.transform.GetComponentInParent<ChunkData>().ID)
                {
                    if (_currentChunkData.ID == ChunkID.Chunk1)
                    {
                        // The chunk being left is the one told to go forward, and its result
                        // replaces the velocity-based _stepBack.
                        _stepBack = _chunkData1.GoForward();
                    }
                    else if (_currentChunkData.ID == ChunkID.Chunk2)
                    {
                        _stepBack = _chunkData2.GoForward();
                    }
                    else if (_currentChunkData.ID == ChunkID.Chunk3)
                    {
                        _stepBack = _chunkData3.GoForward();
                    }
                    _currentChunkData = hit.transform.GetComponentInParent<ChunkData>();
                }
            }
            else
            {
                // Here _stepBack still reflects this frame's z velocity. For example, over Chunk2
                // with z velocity -3 and no ground hit, chunk 1 steps back and becomes current.
                // This can happen on each frame the ray misses.
                if (!_stepBack)
                {
                    if (_currentChunkData.ID == ChunkID.Chunk1)
                    {
                        _chunkData3.StepBack();
                        _currentChunkData = _chunkData3;
                    }
                    else if (_currentChunkData.ID == ChunkID.Chunk2)
                    {
                        _chunkData1.StepBack();
                        _currentChunkData = _chunkData1;
                    }
                    else if (_currentChunkData.ID == ChunkID.Chunk3)
                    {
                        _chunkData2.StepBack();
                        _currentChunkData = _chunkData2;
                    }
                }
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag.Equals("Ground") || collision.gameObject.tag.Equals("Decoration") || collision.gameObject.tag.Equals("Wall"))
        {
            GameManager.instance.SoccerKick.StayOnGround = true;

            // Impact volume is speed divided by _maxPowerToAudio.
            AudioManager.instanse.Play(Sound.Hit_ground, Mathf.Abs(_rig.velocity.magnitude) / _maxPowerToAudio);
            Transform effect = EffectPool.Instanse.Spawn(Prefabs.LittleStoneFX);
            // The effect is raised 0.3 units above the first contact point.
            effect.position = (collision.contacts[0].point)+(Vector3.up * 0.3f);

            effect.localRotation = Quaternion.Euler(-90, 0, 0);
        }

        else if (collision.gameObject.tag.Equals("Water"))
        {
            GameManager.instance.SoccerKick.StayOnGround = true;
            AudioManager.instanse.Play(Sound.Hit_water, Mathf.Abs(_rig.velocity.magnitude)/_maxPowerToAudio);
            Transform effect = EffectPool.Instanse.Spawn(Prefabs.WaterFX);
            effect.position = (collision.contacts[0].point);

            effect.localRotation = Quaternion.Euler(-90, 0, 0);
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        // Stay keeps the flag set while any such contact lasts. Exit clears it when one contact
        // ends, even if another remains, until the next Stay sets it again.
        if (collision.gameObject.tag.Equals("Ground") || collision.gameObject.tag.Equals("Decoration") || collision.gameObject.tag.Equals("Wall") || collision.gameObject.tag.Equals("Water"))
        {
            GameManager.instance.SoccerKick.StayOnGround = true;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag.Equals("Ground") || collision.gameObject.tag.Equals("Decoration") || collision.gameObject.tag.Equals("Wall") || collision.gameObject.tag.Equals("Water"))
        {
            GameManager.instance.SoccerKick.StayOnGround = false;
        }
    }

    /// <summary>
    /// Asks the chunk before the current one in the cycle for a coin group, using the same mapping
    /// as stepping back.
    /// </summary>
    public void ChunkToSpawnCoin()
    {
        if (_currentChunkData.ID == ChunkID.Chunk1)
        {
            _chunkData3.GetCoinGroup();
        }
        else if (_currentChunkData.ID == ChunkID.Chunk2)
        {
            _chunkData1.GetCoinGroup();
        }
        else if (_currentChunkData.ID == ChunkID.Chunk3)
        {
            _chunkData2.GetCoinGroup();
        }
    }

    /// <summary>
    /// Resets tracking to chunk 1 and clears _stepBack.
    /// </summary>
    public void Retry()
    {
        _currentChunkData = _chunkData1;
        _stepBack = false;
    }
}
