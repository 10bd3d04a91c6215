/*
 * Streams a level as a chain of pooled sections. Generators from levelNormal are used once in
 * order, then levelLoop generators repeat forever, each placing sections end to start. init either
 * destroys the object when the quality rule matches or pools all prefabs and enters INITIALIZING.
 * Update then builds sectionsCached sections one at a time, waiting for each to report ready.
 * After startGame it starts the player and, in LOOP, finds the section the player stands on,
 * appending a new one near the front and despawning the oldest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TSectionManager : MonoBehaviour
{
    protected const int SECTION_TYPE_NORMAL = 0;
    protected const int SECTION_TYPE_LOOP= 1;

    public List<GameObject> levelNormal;
	public GameObject[] levelLoop;
	public GameObject player;
	public GameObject start;
	public bool spawnPlayer;
	public GlobalData data;
    protected TPlayer playerScript;
	public int sectionsCached;
	public int preloadAmountForPooling = 3;
    /// <summary>
    /// Half of sectionsCached rounded down: how close to the newest section the player must be
    /// before another is added.
    /// </summary>
    protected int sectionForAdd;
    protected GameObject sectionInstance;
    protected TSection standingSection;
    /// <summary>
    /// Live sections in creation order, oldest first; addSection keeps at most sectionsCached of
    /// them.
    /// </summary>
    protected Queue sections;
    /// <summary>
    /// Spawned generator objects; it holds at most one, because each new generator despawns the
    /// previous one.
    /// </summary>
    protected Queue sectionsInstances;
    /// <summary>
    /// Newest section that has not yet reported ready; null once its end has been stored as the
    /// next anchor.
    /// </summary>
    protected TSection lookingSection;
    protected Transform lastEnd;
    /// <summary>
    /// False until the first position is handed out, which comes from start instead of lastEnd.
    /// </summary>
    protected bool firstSection;
    protected int sectionType;
    protected int index;
    protected int generatorIndex;
    protected int countInit;
    protected Vector3 vectorT;
    protected TSectionGenerator currentGenerator;
    protected bool _initialized;
    public EQualitySettings qualityForDestroy;
	public enum ELogicQuality { IGNORE, LOWER, LOWER_OR_SAME, SAME, HIGHER_OR_SAME, HIGHER }
    public ELogicQuality logicQualityForDestroy = ELogicQuality.LOWER_OR_SAME;
    protected TProgressBar progressBar;
    /// <summary>
    /// Snapshot of sections, rebuilt after every queue change, so checkWhereIsPlayer can index
    /// sections by age.
    /// </summary>
    protected object[] sectionsArray;
    public enum ESectionManagerState { INITIALIZING, LOOP, WAITING_SECTION, WAITING_MANAGERS, START_GAME, DO_NOTHING }
	protected ESectionManagerState state = ESectionManagerState.DO_NOTHING;

	void Start ()
    {
		
	}

	public void init ()
    {
        if(checkQualityForDestroy())
        {
            print("destroyed for quality: " + this);
            Destroy(this.gameObject);
        }
        else
        {
            _initialized = false;
            data = GlobalData.instance();
            cacheSections();
            if (spawnPlayer)
            {
                GameObject.Find("ScreenOff").renderer.enabled = true;
                
                GameObject progressBarGO = GameObject.Find("ProgressBarObjects");
                if (progressBarGO != null)
                {
                    progressBar = progressBarGO.GetComponent<TProgressBar>();
                }
            }
            lookingSection = null;
            playerScript = player.GetComponent<TPlayer>();
            // With no normal generators, generation starts directly in the loop list.
            if (levelNormal.Count <= 0)
            {
                sectionType = SECTION_TYPE_LOOP;
            }
            sections = new Queue();
            sectionsInstances = new Queue();
            sectionsArray = sections.ToArray();
            // For example, sectionsCached 5 gives 2: a section is added once the player stands in
            // one of the two newest.
            sectionForAdd = Mathf.FloorToInt(sectionsCached / 2f);
            vectorT = new Vector3();
            state = ESectionManagerState.INITIALIZING;
        }
        generatorIndex = 0;
	}

    /// <summary>
    /// Compares the current quality setting with qualityForDestroy using the chosen relation.
    /// IGNORE, or any unlisted value, returns false, so the manager is kept.
    /// </summary>
    public bool checkQualityForDestroy()
    {
        switch(logicQualityForDestroy)
        {
            case ELogicQuality.LOWER:
                return TUtils.isQualityLowerThan(qualityForDestroy);
            case ELogicQuality.LOWER_OR_SAME:
                return TUtils.isQualityLowerOrSameThan(qualityForDestroy);
            case ELogicQuality.SAME:
                return TUtils.isQualitySameThan(qualityForDestroy);
			case ELogicQuality.HIGHER_OR_SAME:
                return TUtils.isQualityHigherOrSameThan(qualityForDestroy);
            case ELogicQuality.HIGHER:
                return TUtils.isQualityHigherThan(qualityForDestroy);
        }
        return false;
    }

	/// <summary>
	/// Registers a pool for each generator in both lists, for each plain TSection prefab they list,
	/// and for each compound section and its parts. Sections can then be spawned from SpawningPool.
	/// Prefabs with neither component get no pool.
	/// </summary>
	public void cacheSections ()
    {
		for(int i = 0; i < levelNormal.Count; i++)
        {
			createPrefabPool(levelNormal[i].transform);
            GameObject[] sectionPrefabsN = levelNormal[i].GetComponent<TSectionGenerator>().prefabs;

			for (int j = 0; j < sectionPrefabsN.Length; j++)
            {
                GameObject prefab = sectionPrefabsN[j];
				if(prefab.GetComponent<TSection>() != null)
                {
					createPrefabPool(prefab.transform);
				}
                else if(prefab.GetComponent<TCompoundSection>() != null)
                {
                    TCompoundSection cs = prefab.GetComponent<TCompoundSection>();
                    createPrefabPool(cs.transform);

                    for (int k = 0; k < cs.sections.Length; k++)
                    {
						prefab = cs.sections[k];
						createPrefabPool(prefab.transform);
                    }
                }
			}
        }

        for (int i = 0; i < levelLoop.Length; i++)
        {
			createPrefabPool(levelLoop[i].transform);
            GameObject[] sectionPrefabsL = levelLoop[i].GetComponent<TSectionGenerator>().prefabs;

			for(int j = 0; j < sectionPrefabsL.Length; j++)
            {
                GameObject prefab = sectionPrefabsL[j];
				if(prefab.GetComponent<TSection>() != null)
                {
					createPrefabPool(prefab.transform);
				}
                else if(prefab.GetComponent<TCompoundSection>() != null)
                {
                    TCompoundSection cs = prefab.GetComponent<TCompoundSection>();
                    createPrefabPool(cs.transform);

                    for (int k = 0; k < cs.sections.Length; k++)
                    {
						prefab = cs.sections[k];
						createPrefabPool(prefab.transform);
                    }
                }
			}
        }
	}

	/// <summary>
	/// Prefabs that already have a pool are skipped, so shared prefabs do not get a second one.
	/// Each new pool preloads preloadAmountForPooling instances.
	/// </summary>
	public void createPrefabPool (Transform t)
    {
		if(isTransformInPool(t))
        {
			return;
		}
        PrefabPool pool = new PrefabPool(t);
        pool.preloadAmount = preloadAmountForPooling;
		PoolManager.Pools["SpawningPool"].CreatePrefabPool(pool);
	}
	
	/// <summary>
	/// Switches to the next generator when there is none or the current one is empty, then places
	/// its next section at getNextSectionPosition. The new section becomes lookingSection, so
	/// callers wait for it to report ready before adding again, because lastEnd only moves then.
	/// Once the queue exceeds sectionsCached, the oldest section is despawned.
	/// </summary>
	public void addSection ()
    {
			TSection ts = null;
			
			if(currentGenerator != null)
            {
                if(currentGenerator.isEmpty())
                {
					instantiateSectionGenerator();
				}
			
                ts = currentGenerator.instanceNextSection(getNextSectionPosition()).GetComponent<TSection>();
                sections.Enqueue(ts);
				sectionsArray = sections.ToArray();
			}
            else
            {
				instantiateSectionGenerator();
				
				ts = currentGenerator.instanceNextSection(getNextSectionPosition()).GetComponent<TSection>();
                sections.Enqueue(ts);
				sectionsArray = sections.ToArray();
			}
			
			lookingSection = ts;

            if(sections.Count > sectionsCached)
            {
				TSection poped = (TSection)sections.Dequeue();
				PoolManager.Pools["SpawningPool"].Despawn(poped.gameObject.transform);
                sectionsArray = sections.ToArray();
			}
	}
	
	public bool isTransformInPool (Transform t)
    {
		return (PoolManager.Pools["SpawningPool"].GetPrefab(t) != null);
	}
	
	/// <summary>
	/// Despawns the previous generator and spawns the one at index from the current list, giving it
	/// a running generatorIndex. After the last normal generator, index resets and generation
	/// switches to the loop list for good; the loop index wraps. Two normal generators and one loop
	/// generator give N0, N1, L0, L0, and so on.
	/// </summary>
	public void instantiateSectionGenerator ()
    {
            if(sectionsInstances.Count > 0)
            {
				GameObject g = (GameObject)sectionsInstances.Dequeue();
				PoolManager.Pools["SpawningPool"].Despawn(g.transform);
			}
			switch(sectionType)
            {
				case SECTION_TYPE_NORMAL:
					sectionInstance = PoolManager.Pools["SpawningPool"].Spawn(levelNormal[index].transform).gameObject;
				break;
				case SECTION_TYPE_LOOP:
					sectionInstance = PoolManager.Pools["SpawningPool"].Spawn(levelLoop[index].transform).gameObject;
				break;
			}
			currentGenerator = sectionInstance.GetComponent<TSectionGenerator>();
			sectionsInstances.Enqueue(sectionInstance);
        
			currentGenerator.generatorIndex = generatorIndex;
			
			index++;
			generatorIndex ++;
			switch(sectionType)
            {
				case SECTION_TYPE_NORMAL:
					if(index >= levelNormal.Count)
                    {
						index = 0;
						sectionType = SECTION_TYPE_LOOP;
					}
				break;
				case SECTION_TYPE_LOOP:
					if(index >= levelLoop.Length)
                    {index = 0;
					}
				break;
			}
		
	}
	
	/// <summary>
	/// The first call returns the start marker's position; later calls return the end of the last
	/// ready section.
	/// </summary>
	protected Vector3 getNextSectionPosition ()
    {
		if(!firstSection)
        {
			firstSection = true;
            return start.transform.position;
        }
        else
        {
			return lastEnd.position;
		}
		
	}
	
	public void setAnchors()
    {
		lastEnd = lookingSection.getEnd();
	}
	
	/// <summary>
	/// Searches only the direct children of the object named pRoot and returns the first one named
	/// pName, or null.
	/// </summary>
	GameObject FindChild(string pRoot, string pName)
	{
	    Transform root = GameObject.Find(pRoot).GetComponent<Transform>();
	    foreach (Transform child in root)
	    {
	        if (child.gameObject.name == pName)
	            return child.gameObject;
	    }
	
	    return null;
	}

	/// <summary>
	/// INITIALIZING and WAITING_SECTION alternate until sectionsCached sections are built and
	/// ready. Then initialized becomes true and the manager idles in WAITING_MANAGERS until
	/// startGame. START_GAME runs once and moves to LOOP.
	/// </summary>
	void Update ()
    {
		switch(state)
        {
			case ESectionManagerState.INITIALIZING:
                if(countInit < sectionsCached)
                {
					addSection();
                    state = ESectionManagerState.WAITING_SECTION;
				}
                else
                {
					_initialized = true;
                    state = ESectionManagerState.WAITING_MANAGERS;
				}
			break;
			case ESectionManagerState.WAITING_MANAGERS:
			break;
			case ESectionManagerState.START_GAME:
				if(spawnPlayer)
                {
					playerScript.startCharacter();
					GameObject.Find("ScreenOff").renderer.enabled = false;
				}
				state = ESectionManagerState.LOOP;
			break;
            case ESectionManagerState.WAITING_SECTION:
                if(isSectionReady())
                {
                    countInit ++;
                    state = ESectionManagerState.INITIALIZING;
                }
            break;
            case ESectionManagerState.LOOP:
				// While a new section is still getting ready, only its readiness is polled, so
				// just one section loads at a time.
				if(lookingSection != null)
                {
					isSectionReady();
				}
                else
                {
					checkWhereIsPlayer();
				}
			break;
		}
	}

	public void startGame ()
    {
		state  = ESectionManagerState.START_GAME;
	}

	/// <summary>
	/// When the section is ready, its end becomes the next anchor and lookingSection is cleared;
	/// lookingSection must not be null here.
	/// </summary>
	public bool isSectionReady ()
    {
		if(lookingSection.isSectionReady())
        {
			setAnchors();
			lookingSection = null;
			return true;
		}
        else
        {
			return false;
		}
	}
	
    /// <summary>
    /// Asks each live section to reset its objects; sections already despawned are not included.
    /// </summary>
    public void resetObjectsOnPlayerDeath()
    {
        object[] temp = sections.ToArray();
        TSection tempSection = null;
        for(int i = 0; i < temp.Length; i ++)
        {
            tempSection = (TSection)(temp[i]);
            tempSection.resetObjectsOnPlayerDeath();
        }
    }
    
    /// <summary>
    /// Returns early while the player has no character. Otherwise it scans sections oldest first
    /// for the one whose x range, from start up to but not including end, holds the character. The
    /// progress bar is updated only when that section changes, using levelNormal.Count - 1 as its
    /// maximum.
    /// </summary>
    void checkWhereIsPlayer()
    {
        if (playerScript != null && playerScript.character == null)
			return;
        
        TSection tempSection = null;
        for(int i = 0; i < sectionsArray.Length; i ++)
        {
            tempSection = (TSection)(sectionsArray[i]);
            if(playerScript.character.transform.position.x >= tempSection.getStart().position.x &&
                playerScript.character.transform.position.x < tempSection.getEnd().position.x)
            {
                if(progressBar != null && standingSection != tempSection)
                {
                    progressBar.updateBar(tempSection.sectionIndex, levelNormal.Count - 1);
                }
                standingSection = tempSection;
                // Standing in one of the newest sectionForAdd sections adds another. Because
                // addSection sets lookingSection, Update stops calling this until that section is
                // ready.
                if(i >= sections.Count - sectionForAdd )
                {
                    addSection();
                }
            }
        }
    }
    
    /// <summary>
    /// True once the first sectionsCached sections are built and ready; init sets it back to false.
    /// </summary>
    public bool initialized
    {
        get
        {
            return _initialized;
        }
    }
}
