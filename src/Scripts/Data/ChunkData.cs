/*
 * Runs one repeating track segment. On start it takes its ID from the name's last character,
 * stores its starting position and randomly shows its nets. It then waits for the game manager and
 * kick controller before subscribing Retry to their retry event. GoForward and StepBack shift the
 * segment along z and reroll its nets and coin group. Retry returns it to the stored position and
 * hands its coin group back to the pool. The first segment to start also stores the wall spacing
 * and ceiling height in shared game state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChunkData : MonoBehaviour
{
    [SerializeField]
    ChunkID _id;
    public Vector3 InitialPos {
        get {
            return _initialPos;
        }
    }
    public float PerDistance {
        get {
            return _perDistance;
        }
    }
    public ChunkID ID {
        get {
            return _id;
        }
    }
    [SerializeField]
    Transform _content;
    [SerializeField]
    [ReadOnly]
    Vector3 _initialPos;
    [SerializeField]
    List<GameObject> _nets = new List<GameObject>();
    GameObject _coinGroup;
    [SerializeField]
    [ReadOnly]
    readonly float _perDistance = 4019.315f;

    private IEnumerator Start() {
        // int.Parse reads only the final character, so a name that does not end in a digit throws
        // here and the rest of Start never runs.
        _id = (ChunkID)(int.Parse(name.Substring(name.Length - 1, 1)));
        _initialPos = transform.position;
        NetRandomToggle();
        // Subscribing before both objects exist would throw, so this checks again once per frame.
        while (GameManager.instance == null || GameManager.instance.SoccerKick == null) {
            yield return null;
        }
        GameManager.instance.SoccerKick.chunkRetry += Retry;
        SetDropX();
        SetMaxY();
    }
    public bool GoForward()
    {        
        Move(true);
        return true;
    }

    public void StepBack()
    {
        Move(false);
    }

    private void Move(bool forward)
    {
        if (forward)
        {
            // The segment jumps three segment lengths: 4019.315 × 3 = 12057.945 units along z.
            transform.position += new Vector3(0, 0, PerDistance*3);
        }
        else
        {
            transform.position -= new Vector3(0, 0, PerDistance*3);
        }
        NetRandomToggle();
        GetCoinGroup();
    }
    void NetRandomToggle() {
        foreach (var item in _nets)
        {
            var num = UnityEngine.Random.Range(0, 100);
            // Range(0, 100) returns 0–99, so 51 of the 100 values leave a net active.
            item.SetActive(num <= 50);
        }        
    }
    public void GetCoinGroup()
    {
        if (!GameManager.instance.SoccerKick.SpawnCoin) {
            return;
        }
        var obj = GameManager.instance.CoinGroupControl.GetCoinGroup(_coinGroup);
        // An inactive group is not kept, so _coinGroup still points to the one from the last
        // successful call.
        if (!obj.activeSelf) {
            return;
        }
        obj.transform.parent = _content;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        _coinGroup = obj;
    }
    void Retry() {
        transform.position = InitialPos;
        GameManager.instance.CoinGroupControl.Recycle(_coinGroup);
        _coinGroup = null;
    }
    void SetDropX()
    {
        // A nonzero value means a segment has already measured the walls, so only the first
        // segment to reach this sets it.
        if (GameManager.instance.DropX != 0)
        { return; }
        var rightwall = transform.Find("wall right");
        var leftwall = transform.Find("wall left");
        GameManager.instance.DropX = Mathf.Abs(leftwall.localPosition.x - rightwall.localPosition.x);
    }
    void SetMaxY() {
        if (GameManager.InGameData.maxDistanceY != 0)
        { return; }
        var c = transform.Find("ceiling");
        GameManager.InGameData.maxDistanceY = c.localPosition.y;        
    }
}
