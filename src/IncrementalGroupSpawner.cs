/*
 * Spawns amountToSpawn copies of a prefab in groups spread over spawnTime. Each copy is placed at
 * a random point within spawnRadius of this object and, if it has an NPC, is sent running toward
 * moveTargetAfterSpawn. With poolObjects set, every instance is created inactive in Awake and
 * taken from the queue; otherwise each one is instantiated on demand. StartSpawning begins
 * SpawnRoutine, which schedules the groups and starts one SpawnObjects coroutine per group;
 * StopSpawning halts all of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IncrementalGroupSpawner : MonoBehaviour
{
    public GameObject objectToSpawnPrefab;
    public int amountToSpawn;
    public int maxGroupSize;
    public int groupSizeRandomness;
    public float spawnRadius = 5f;
    public Transform moveTargetAfterSpawn;
    public float moveOffsetRandomness;
    public bool forceRunToTarget;
 	public bool spawnAtZeroTime = false;
    public float spawnTime;
    public bool poolObjects = true;
    public bool selfAsParent = true;

    /// <summary>
    /// Filled once in Awake, and objects are dequeued as they spawn but never put back, so a pooled
    /// spawner yields at most amountToSpawn objects.
    /// </summary>
    private Queue<GameObject> pooledObjects = new Queue<GameObject>();

    private void Awake()
    {
        if (this.poolObjects)
        {
            for (int i = 0; i < this.amountToSpawn; i++)
            {
                GameObject go = UnityEngine.Object.Instantiate(this.objectToSpawnPrefab, this.GetRandomPosition(), Quaternion.identity) as GameObject;
                go.transform.parent = transform;
                go.SetActive(false);

                if (go != null)
                {
                    this.pooledObjects.Enqueue(go);
                }
            }
        }
    }

    public void StartSpawning()
    {
        StartCoroutine(SpawnRoutine());
    }

    private IEnumerator SpawnRoutine()
    {
		//get a list of things to spawn   -  e.g. {1,3,4,3,2,1...} 
        List<int> groupSizes = new List<int>();   

        int amountLeft = this.amountToSpawn;
        while (amountLeft > 0)
        {
            // Integer Random.Range excludes its max, so with maxGroupSize 4 and randomness 2 this
            // picks 2 or 3; the clamp then keeps the size between 1 and maxGroupSize.
            int groupSize = Random.Range(this.maxGroupSize - this.groupSizeRandomness, this.maxGroupSize);
              
			groupSize = Mathf.Clamp(groupSize, 1, this.maxGroupSize);
            groupSizes.Add(groupSize);
            // The last group is not trimmed, so the sizes can add up to more than amountToSpawn:
            // 10 split as 3, 3, 3, 3 gives 12.
            amountLeft -= groupSize;
        }
		
        // Spreads the groups evenly: a spawnTime of 6 with 3 groups gives 2 seconds per group.
        float intervalPerGroup = this.spawnTime / groupSizes.Count;
        float startTime = Time.time;
        float currentTime = startTime;
		
        int groupSpawnCounter = 0;

        // Time is counted from the waits themselves, and the loop runs until every group has
        // spawned.
        while (groupSpawnCounter < groupSizes.Count)
        {
            float timeInterval = startTime + intervalPerGroup * groupSpawnCounter;
            // Group i is due at the start plus i intervals, moved one interval later unless
            // spawnAtZeroTime is set; in the example above that gives 2, 4 and 6 seconds, or 0, 2
            // and 4.
            if (!this.spawnAtZeroTime) timeInterval += intervalPerGroup; 

            if (currentTime >= timeInterval) 
            {
                int amountInGroup = groupSizes[groupSpawnCounter];
                this.StartCoroutine(this.SpawnObjects(amountInGroup));
                ++groupSpawnCounter;
            }

            // At most one group starts per pass, and passes are 0.01 to 0.3 seconds apart, so a
            // group can start slightly after its due time.
            float randomWaitTime = Random.Range(0.01f, 0.3f);
            currentTime += randomWaitTime;
            yield return new WaitForSeconds(randomWaitTime);
        }
    }
     
     	   
    private IEnumerator SpawnObjects(int amountToSpawn)
    {
        while (amountToSpawn > 0)
		{
			// Once the pool runs dry, the rest of the group is dropped.
			if (this.poolObjects && this.pooledObjects.Count == 0)
				yield break;
		
			GameObject spawnedGO = null;
			if (this.poolObjects)
			{
				spawnedGO = this.pooledObjects.Dequeue();
				spawnedGO.SetActive(true);
			}
			else
			{
				spawnedGO = UnityEngine.Object.Instantiate(this.objectToSpawnPrefab, GetRandomPosition(), Quaternion.identity) as GameObject;
			}
			if (this.selfAsParent)
			{
				spawnedGO.transform.parent = transform;
			}
			else
			{
				spawnedGO.transform.parent = null;
			}
			spawnedGO.transform.localPosition = Vector3.zero;
			spawnedGO.transform.localRotation = Quaternion.identity;
			spawnedGO.transform.position = this.GetRandomPosition();

            NPC npc = spawnedGO.GetComponent<NPC>();
            if (npc != null)
            {
                // Each axis gets an offset of 0 to moveOffsetRandomness in the target's local
                // space, so the target's rotation and scale apply to it.
                Vector3 randomOffset = new Vector3(Random.Range(0F, this.moveOffsetRandomness), Random.Range(0F, this.moveOffsetRandomness), Random.Range(0F, this.moveOffsetRandomness));
                Vector3 target = this.moveTargetAfterSpawn.TransformPoint(randomOffset);
				
                //Samples the target to a valid position on a walkable surface.
                int walkableLayer = (1 << NavMesh.GetNavMeshLayerFromName("Default"));
                NavMeshHit hit;
                if (NavMesh.SamplePosition(target, out hit, 3f, walkableLayer))
                {
                    //Then we can walk to this sampled position instead.
                    npc.RunToTarget(hit.position, UnityEngine.Random.Range(0F, 0.5F), true, this.forceRunToTarget, false);
                }else{
                    //Or we walk to the original target if a fitting position could not be found.
                    npc.RunToTarget(this.moveTargetAfterSpawn.TransformPoint(randomOffset), UnityEngine.Random.Range(0F, 0.5F), true, this.forceRunToTarget, false);
                }
            }
            amountToSpawn--;
			// Within a group, one object spawns per frame.
			yield return 0;
		}
    }
    
	private Vector3 GetRandomPosition()
    {
        Vector3 spawnPos = transform.position;
        // X and Z are in -1..1, so spawns fall all around the circle.
        Vector3 randomDir = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
        float randomRadius = Random.Range(0.0f, this.spawnRadius);
        randomDir.Normalize();
        randomDir *= randomRadius;
        // Because the direction is normalized before it is scaled, the distance is uniform from 0
        // to spawnRadius, which puts more spawns near the centre than an area-uniform spread
        // would.
        return spawnPos + randomDir;
    }

    public void StopSpawning()
    {
        base.StopAllCoroutines();
    }
	
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 0f, 1f, 0.3f);
        Gizmos.DrawSphere(transform.position, this.spawnRadius);
        Gizmos.color = new Color(1f, 1f, 1f, 1f);
        Gizmos.DrawCube(transform.position, new Vector3(0.5f, 0.01f, 0.5f));
    }
}
