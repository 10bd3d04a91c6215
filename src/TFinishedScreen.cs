using UnityEngine;
using System.Collections.Generic;

/**
 * Controlador de la pantalla que se muestra al completar el juego 
 * 
 * La pantalla ofrece el opciones de volver a jugar,
 * volver al menu principal,
 * ver la puntuación obtenida en el juego,
 * ver el dna y el nivel de la ciudad conseguido.
 * */
public class TFinishedScreen : MonoBehaviour {
	/// <summary>
	/// Puntuacion base necesaria para conseguir dna
	/// </summary>
	protected const int BASE_SCORE_DNA = 100000;
	/// <summary>
	/// Multiplicador de la puntuacion necesaria para conseguir dna.
	/// La puntuacion necesaria se incrementa por cada dna conseguido
	/// por el multiplicador dado.
	/// </summary>
	protected const int SCORE_DNA_MULT = 10000;
	/// <summary>
	/// Numero de enemigos necesarios para conseguir dna
	/// </summary>
	protected const int NUMBER_OF_ENEMIES_FOR_DNA = 100;
	/// <summary>
	/// Duracion en segundos de maximo combo para conseguir dna
	/// </summary>
	protected const float TIME_OF_MAX_COMBO_FOR_DNA = 10;
	/// <summary>
	/// Multiplicador de dna total conseguido
	/// </summary>
	public const float DNA_MULTIPLICATOR = 3.0f;
	/// <summary>
	/// Referencia a los datos globales
	/// </summary>
	protected GlobalData data;
	/// <summary>
	/// Referencia a la transformada del boton Atras
	/// </summary>
	protected Transform backButton;
	/// <summary>
	/// Referencia al script sprite del boton Atras
	/// </summary>
	protected tk2dSprite backSpriteScript;
	/// <summary>
	/// Referencia al script boton del boton Atras
	/// </summary>
	protected tk2dButton backButtonScript;
	/// <summary>
	/// Referencia a la transformada del boton Retry
	/// </summary>
	protected Transform retryButton;
	/// <summary>
	/// Referencia al script sprite del boton Retry
	/// </summary>
	protected tk2dSprite retrySpriteScript;
	/// <summary>
	/// Referencia al script boton del boton Retry
	/// </summary>
	protected tk2dButton retryButtonScript;
	/// <summary>
	/// Referencia a la transformada del boton DNA Screen
	/// </summary>
	protected Transform scoreScreenButton;
	/// <summary>
	/// Referencia a la transformada del grupo de figuras que componen la ciudad
	/// </summary>
	protected Transform cityGroup;
	/// <summary>
	/// Referencia al script sprite del boton DNA Screen
	/// </summary>
	protected tk2dSprite scoreScreenSpriteScript;
	/// <summary>
	/// Referencia al script boton del boton DNA Screen
	/// </summary>
	protected tk2dButton scoreScreenButtonScript;
	/// <summary>
	/// Referencia al script sprite de la imagen de la ciudad
	/// </summary>
	protected tk2dSprite cityImage;
	/// <summary>
	/// Referencia al script sprite de la imagen de ciudad destruida
	/// </summary>
	protected tk2dSprite cityDestroyed;
	/// <summary>
	/// Referencia al animador de la animación del marco de la ciudad
	/// </summary>
	protected tk2dAnimatedSprite cityFrame;
	/// <summary>
	/// Referencia al script sprite de la barra de la ciudad
	/// </summary>
	protected tk2dSprite cityBar;
	/// <summary>
	/// Referencia a la transformada del boton Score Screen
	/// </summary>
	protected Transform dnaScreenButton;
	/// <summary>
	/// Referencia al script sprite del boton Score Screen
	/// </summary>
	protected tk2dSprite dnaScreenSpriteScript;
	/// <summary>
	/// Referencia al script boton del boton Score Screen
	/// </summary>
	protected tk2dButton dnaScreenButtonScript;
	/// <summary>
	/// Referencia a la transformada del textMesh de puntuación final
	/// </summary>
	protected Transform finalScore;
	/// <summary>
	/// Referencia a la transformada del textMesh del titulo
	/// </summary>
	protected Transform finalTitle;
	/// <summary>
	/// Referencia a la transformada del textMesh de número de puntuación final
	/// </summary>
	protected Transform finalScoreNumber;
	/// <summary>
	/// Referencia al script de texto del textMesh de número de puntuación final
	/// </summary>
	protected tk2dTextMesh finalScoreNumberText;
	/// <summary>
	/// Referencia a la transformada del textMesh de número de DNA total obtenido
	/// </summary>
	protected Transform finalDNATotal;
	/// <summary>
	/// Referencia al script de texto del textMesh de número de DNA total obtenido
	/// </summary>
	protected tk2dTextMesh finalDNATotalText;
	/// <summary>
	/// Referencia a la transformada del textMesh de número de DNA obtenido
	/// por los gemas recogidas
	/// </summary>
	protected Transform finalDNACollectedNumber;
	/// <summary>
	/// Referencia al script de texto del textMesh de número de DNA obtenido
	/// por las gemas recogidas
	/// </summary>
	protected tk2dTextMesh finalDNACollectedNumberText;
	/// <summary>
	/// Referencia a la transformada del textMesh de número del multiplicador
	/// de combo del DNA
	/// </summary>
	protected Transform finalDNAComboMultNumber;
	/// <summary>
	/// Referencia al script de texto del textMesh de número del multiplicador
	/// de combo del DNA
	/// </summary>
	protected tk2dTextMesh finalDNAComboMultNumberText;
	/// <summary>
	/// Referencia a la transformada del textMesh del número de dna obtenido por 
	/// derrotar a los enemigos
	/// </summary>
	protected Transform finalDNAEnemyNumber;
	/// <summary>
	/// Referencia al script de texto del textMesh del número de dna obtenido por 
	/// derrotar a los enemigos
	/// </summary>
	protected tk2dTextMesh finalDNAEnemyNumberText;
	/// <summary>
	/// Referencia a la transformada del textMesh del número de dna obtenido por 
	/// alcanzar un número de puntos determinados 
	/// </summary>
	protected Transform finalDNAScoreNumber;
	/// <summary>
	/// Referencia al script de texto del textMesh del número de dna obtenido por 
	/// alcanzar un número de puntos determinados 
	/// </summary>
	protected tk2dTextMesh finalDNAScoreNumberText;
	/// <summary>
	/// Referencia a la transformada del textMesh de texto de dna obtenido extra
	/// por la consecución de medallas
	/// </summary>
	protected Transform finalDNAMedalBonus;
	/// <summary>
	/// Referencia a la transformada del textMesh de número de dna obtenido extra
	/// por la consecución de medallas
	/// </summary>
	protected Transform finalDNAMedalBonusNumber;
	/// <summary>
	/// Referencia al script de texto del textMesh de número de dna obtenido extra
	/// por la consecución de medallas
	/// </summary>
	protected tk2dTextMesh finalDNAMedalBonusText;
	/// <summary>
	/// Referencia a la transformada de la pantalla de DNA
	/// </summary>
	protected Transform DNAScreen;
	/// <summary>
	/// Referencia a la transformada de la pantalla de puntuación
	/// </summary>
	protected Transform scoreScreen;
	/// <summary>
	/// Referencia a la transformada del grupo de textos sobre el DNA obtenido
	/// </summary>
	protected Transform finalDNA;
	/// <summary>
	/// Dna obtenido por la consecución de medallas
	/// </summary>
	protected int fMedalDNA;
	/// <summary>
	/// Referencia al player
	/// </summary>
	protected TPlayer player;
	/// <summary>
	/// Puntuación necesaria para conseguir dna
	/// </summary>
	protected int requiredScoreDNA;
	/// <summary>
	/// Referencia a la transformada de la medalla de bronce
	/// </summary>
	protected Transform medalBronze;
	/// <summary>
	/// Referencia a la transformada de la medalla de plata
	/// </summary>
	protected Transform medalSilver;
	/// <summary>
	/// Referencia a la transformada de la medalla de oro
	/// </summary>
	protected Transform medalGold;
	/// <summary>
	/// Puntuación objetivo de medalla de oro
	/// </summary>
	protected float objetiveScoreGold;
	/// <summary>
	/// Puntuación objetivo de medalla de plata
	/// </summary>
	protected float objetiveScoreSilver;
	/// <summary>
	/// Puntuación objetivo de medalla de bronce
	/// </summary>
	protected float objetiveScoreBronze;
	/// <summary>
	/// Puntos obtenidos
	/// </summary>
	protected int fScore;
	/// <summary>
	/// Dna obtenido por los puntos
	/// </summary>
	protected int fScoreDNA;
	/// <summary>
	/// Dna obtenido por derrotar enemigos
	/// </summary>
	protected int fEnemiesDNA;
	/// <summary>
	/// Dna obtenido por recoger gemas
	/// </summary>
	protected int fCollectedDNA;
	/// <summary>
	/// Multiplicador del dna por combo
	/// </summary>
	protected float fComboMultiplicatorDNA;
	/// <summary>
	/// Dna total obtenido tras los multiplicadores
	/// </summary>
	protected int fTotalDNA;
	/// <summary>
	/// Estado en el que se encuentra la pantalla
	/// </summary>
	protected int state;
	/// <summary>
	/// Puntuación objetivo de la barra de progreso
	/// </summary>
	protected float objetiveScore;
	/// <summary>
	/// Color de canal alpha de la pantalla
	/// </summary>
	protected Color fadeColor;
	/// <summary>
	/// Referencia a la clase para guardado de datos
	/// </summary>
	protected SaveDataManager save;
	/// <summary>
	/// Indica si es la primera vez que se acerca a la pantalla de puntuación
	/// </summary>
	protected bool firstTime;
	/// <summary>
	/// Referencia al objeto sonoro para final de puntuación
	/// </summary>
	public GameObject finalScoreSoundPrefab;
	/// <summary>
	/// Referencia al objeto sonoro para cuarteado de barrera de la ciudad
	/// </summary>
	public GameObject crackedCristalSoundPrefab;
	/// <summary>
	/// Referencia al objeto sonoro para destrucción de la ciudad
	/// </summary>
	public GameObject explosionSoundPrefab;
	/// <summary>
	/// Objeto sonoro para final de puntuación
	/// </summary>
	protected AudioSource finalScoreSound;
	/// <summary>
	/// Objeto sonoro para cuarteado de barrera de la ciudad
	/// </summary>
	protected AudioSource crackedCristalSound;
	/// <summary>
	/// Objeto sonoro para destrucción de la ciudad
	/// </summary>
	protected AudioSource explosionSound;
	/// <summary>
	/// Referencia al conjunto de datos para guardar los récords
	/// </summary>
	public CommonSaveData[] saveDatas;
	/// <summary>
	/// Vector auxiliar
	/// </summary>
	protected Vector3 vectorT;
	/// <summary>
	/// Indica si debe reproducir el sonido de conteo
	/// </summary>
	protected bool loopScoreAudio;
	
	private void Start () {
		data = GlobalData.instance();
		save = SaveDataManager.instance();
		loopScoreAudio = false;
		
		vectorT = new Vector3();
		DNAScreen = transform.FindChild("DNAScreen");
		scoreScreen = transform.FindChild("ScoreScreen");
		cityGroup = scoreScreen.transform.FindChild("CityGroup");
		finalDNA = DNAScreen.transform.FindChild("FinalDNA");
		backButton = scoreScreen.transform.FindChild("BackButton");
		retryButton = scoreScreen.transform.FindChild("RetryButton");
		scoreScreenButton = DNAScreen.transform.FindChild("ScoreScreenButton");
		dnaScreenButton = scoreScreen.transform.FindChild("DNAScreenButton");
		finalScoreNumber = transform.FindChild("FinalScoreNumber");
		finalScore = transform.FindChild("FinalScore");
		finalTitle = transform.FindChild("DestructionComplete");
		finalDNACollectedNumber = DNAScreen.transform.FindChild("FinalDNACollectedNumber");
		finalDNAComboMultNumber = DNAScreen.transform.FindChild("FinalDNAComboMultNumber");
		finalDNAEnemyNumber = DNAScreen.transform.FindChild("FinalDNAEnemyNumber");
		finalDNAScoreNumber = DNAScreen.transform.FindChild("FinalDNAScoreNumber");
		finalDNATotal = DNAScreen.transform.FindChild("FinalDNATotalNumber");
		finalDNAMedalBonus = DNAScreen.transform.FindChild("FinalDNAMedalBonus");
		finalDNAMedalBonusNumber = DNAScreen.transform.FindChild("FinalDNAMedalBonusNumber");
		medalBronze = scoreScreen.transform.FindChild("MedalBronze");
		medalSilver = scoreScreen.transform.FindChild("MedalSilver");
		medalGold = scoreScreen.transform.FindChild("MedalGold");
		cityImage = cityGroup.transform.FindChild("CityImage").GetComponent<tk2dSprite>();
		cityBar = scoreScreen.transform.FindChild("CityBar").GetComponent<tk2dSprite>();
		cityDestroyed = scoreScreen.transform.FindChild("CityDestroyed").GetComponent<tk2dSprite>();
		cityFrame = cityGroup.transform.FindChild("CityFrame").GetComponent<tk2dAnimatedSprite>();
				
		finalScoreNumberText = finalScoreNumber.GetComponent<tk2dTextMesh>();
		backSpriteScript = backButton.GetComponent<tk2dSprite>();
		backButtonScript = backButton.GetComponent<tk2dButton>();
		retrySpriteScript = retryButton.GetComponent<tk2dSprite>();
		retryButtonScript = retryButton.GetComponent<tk2dButton>();
		scoreScreenSpriteScript = scoreScreenButton.GetComponent<tk2dSprite>();
		scoreScreenButtonScript = scoreScreenButton.GetComponent<tk2dButton>();
		dnaScreenSpriteScript = dnaScreenButton.GetComponent<tk2dSprite>();
		dnaScreenButtonScript = dnaScreenButton.GetComponent<tk2dButton>();
		finalDNACollectedNumberText = finalDNACollectedNumber.GetComponent<tk2dTextMesh>();
		finalDNAComboMultNumberText = finalDNAComboMultNumber.GetComponent<tk2dTextMesh>();
		finalDNAEnemyNumberText = finalDNAEnemyNumber.GetComponent<tk2dTextMesh>();
		finalDNAScoreNumberText = finalDNAScoreNumber.GetComponent<tk2dTextMesh>();
		finalDNAMedalBonusText = finalDNAMedalBonusNumber.GetComponent<tk2dTextMesh>();
		finalDNATotalText = finalDNATotal.GetComponent<tk2dTextMesh>();
		
		// An object named "Player" holding a TPlayer must still exist in the scene when this
		// screen starts.
		player = GameObject.Find("Player").GetComponent<TPlayer>();
		// saveDatas stays unassigned if currentMode matches none of these cases.
		switch(save.currentMode) {
		case SaveDataManager.ECurrentMode.NORMAL:
			saveDatas = save.datasNormal;
			break;
		case SaveDataManager.ECurrentMode.SURVIVAL:
			saveDatas = save.datasSurvival;
			break;
		case SaveDataManager.ECurrentMode.CHALLENGE:
			saveDatas = save.datasChallenge;
			break;
		}
		
		float dnaMultiplicatorProperties;
		
		// Only a LevelProperties instance supplies a currency multiplier. Any other
		// levelProperties value uses 1.
		if(data.levelProperties is LevelProperties) {
			dnaMultiplicatorProperties = (data.levelProperties as LevelProperties).dnaMultiplicator;
		}
		else dnaMultiplicatorProperties = 1.0f;
		
		fScore = player.score;
		fScoreDNA = 0;
		requiredScoreDNA = BASE_SCORE_DNA;
		// Each extra unit of score currency raises the next threshold by SCORE_DNA_MULT times the
		// units already earned, so the steps grow: 100000, 110000, 130000, 160000. A score of
		// 135000 passes the first three and gives fScoreDNA = 3 before the multipliers. The
		// comparison is strict, so a score of exactly 100000 gives 0.
		while(true) {
			if(fScore > requiredScoreDNA) {
				fScoreDNA++;
				requiredScoreDNA += SCORE_DNA_MULT * fScoreDNA;
			}
			else break;
		}
		fScoreDNA = Mathf.RoundToInt(fScoreDNA * DNA_MULTIPLICATOR * dnaMultiplicatorProperties);
		// The division is integer division and truncates before RoundToInt sees it, so 199 enemies
		// give 1 and 99 give 0. RoundToInt does not round anything here.
		fEnemiesDNA = Mathf.RoundToInt(player.enemyCounter / NUMBER_OF_ENEMIES_FOR_DNA);
		fEnemiesDNA = Mathf.RoundToInt(fEnemiesDNA * DNA_MULTIPLICATOR * dnaMultiplicatorProperties);
		fCollectedDNA = player.dna;
		fCollectedDNA = Mathf.RoundToInt(fCollectedDNA * DNA_MULTIPLICATOR * dnaMultiplicatorProperties);
		
		// This must run before saveData() further down. saveData replaces the stored best with
		// fScore, and the medal comparison would then see no newly crossed tier.
		fMedalDNA = calculateBonusMedalDna();
		// Each full TIME_OF_MAX_COMBO_FOR_DNA seconds of the longest combo held adds 1 to the
		// multiplier, which starts at 1. For example, 25 seconds gives 1 + floor(2.5) = 3.
		fComboMultiplicatorDNA = 1 + Mathf.Floor(player.recordHoldedComboTime / TIME_OF_MAX_COMBO_FOR_DNA);
		// The combo multiplier scales only the score, enemy and gem parts. The medal bonus is
		// added afterwards and is never multiplied.
		fTotalDNA = Mathf.RoundToInt((fScoreDNA + fEnemiesDNA + fCollectedDNA) * fComboMultiplicatorDNA) + fMedalDNA;
		
		// Asigna la puntuación objetivo de la barra de progreso
		if(data.levelProperties != null) {
			objetiveScore = data.levelProperties.scoreGold;
		}
		else {
			// With no level properties, this large target keeps the bar from filling in practice.
			objetiveScore = 9999999;
		}
		
		// Oculta el objeto de texto de bonos de DNA por medalla
		// si no ha conseguido DNA por este concepto
		if(fMedalDNA == 0) {
			// The medal bonus row is hidden when the bonus is zero.
			finalDNAMedalBonus.renderer.enabled = false;
			finalDNAMedalBonusNumber.renderer.enabled = false;
		}
		
		// Inicializa los valores de puntuación objetivo de las medallas
		if(data.levelProperties != null) {
			objetiveScoreGold = data.levelProperties.scoreGold;
			objetiveScoreSilver = data.levelProperties.scoreSilver;
			objetiveScoreBronze = data.levelProperties.scoreBronze;
		}
		else {
			// These fallback targets keep the medals at fixed fractions of the bar (1.0, 0.9 and
			// 0.8) when no level properties exist.
			objetiveScoreGold = 100000000;
			objetiveScoreSilver = 90000000;
			objetiveScoreBronze = 80000000;
		}
		
		// Asigna las posiciones de las medallas respecto a su valor de puntuación
		setMedals();
		
		// Pone el texto a 0
		updateScoreText(0);
		updateEnemiesDNAText(0);
		updateScoreDNAText(0);
		updateCollectedDNAText(0);
		updateMedalBonusText(0);
		updateComboMultDNAText(0);
		updateTotalDNAText(0);
		
		state = 0;
		// White with alpha 0. Only the alpha changes later, through updateToDNAScreen and
		// updateToScoreScreen.
		fadeColor = new Color(1,1,1,0);
		
		// Pone los 4 botones a fade = 0
        backSpriteScript.color = fadeColor;
        retrySpriteScript.color = fadeColor;
        dnaScreenSpriteScript.color = fadeColor;
        scoreScreenSpriteScript.color = fadeColor;

		// Desactiva los 4 botones
        backButtonScript.enabled = false;
        retryButtonScript.enabled = false;
        dnaScreenButtonScript.enabled = false;
        scoreScreenButtonScript.enabled = false;
		
		// Almacena los datos 
		// y acumula la puntuación y el dna logrados a los anteriores en el save data
		saveData();
		
		// asigna los sonidos sacandolos del spawning pool
		// asigna sus posiciones
		finalScoreSound = PoolManager.Pools["SpawningPool"].Spawn(finalScoreSoundPrefab.transform).audio;
		// The pooled sounds are parented to this screen at the local origin.
		finalScoreSound.transform.parent = transform;
		finalScoreSound.transform.localPosition = Vector3.zero;		
		
		// comprueba que hay dna para sumar y comience el sonido de conteo de puntuación
		if(fEnemiesDNA != 0 || fScoreDNA != 0 || fCollectedDNA != 0 || fComboMultiplicatorDNA > 1 || fTotalDNA != 0) {
			loopScoreAudio = true;
		}
		
		// asigna los sonidos sacandolos del spawning pool
		// asigna sus posiciones
		crackedCristalSound = PoolManager.Pools["SpawningPool"].Spawn(crackedCristalSoundPrefab.transform).audio;
		crackedCristalSound.transform.parent = transform;
		crackedCristalSound.transform.localPosition = Vector3.zero;
		
		explosionSound = PoolManager.Pools["SpawningPool"].Spawn(explosionSoundPrefab.transform).audio;
		explosionSound.transform.parent = transform;
		explosionSound.transform.localPosition = Vector3.zero;
		
		
		// Asigna los mensajes de botones
		backButtonScript.targetObject = this.gameObject;
        backButtonScript.messageName = "backButtonHandler";
        retryButtonScript.targetObject = this.gameObject;
        retryButtonScript.messageName = "retryButtonHandler";
        dnaScreenButtonScript.targetObject = this.gameObject;
        dnaScreenButtonScript.messageName = "changeToDNAScreenHandler";
        scoreScreenButtonScript.targetObject = this.gameObject;
        scoreScreenButtonScript.messageName = "changeToScoreScreenHandler";
		
		// Comienza el contador de puntuación en 0 con una duración de 1
		float time;
		// A zero duration makes the tween finish at once. The chain of completion handlers still
		// advances through every step even when there is nothing to count.
		if(fScore == 0) time = 0;
		else time = 1.0f;
		// This starts a chain of tweens. Each oncomplete handler starts the next counter: score,
		// then enemies, then score currency, then gems, then combo, then medals, then total, and
		// finally the fade-in of the switch button. Renaming any handler breaks the chain, because
		// iTween finds handlers by their string name.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", fScore,
			"time", time,
			"onupdatetarget", this.gameObject,
			"onupdate", "updateScoreText",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedScoreTextHandler"));
		
		// Asigna la imagen de la ciudad en base a lo configurado en las propiedades del nivel
		if(data.levelProperties != null) {
			// The city image copies its collection, sprite and tint from the level's world image,
			// which must have a tk2dSprite.
			tk2dSprite spriteCity = data.levelProperties.worldImage.GetComponent<tk2dSprite>();
			print("world SCRIPT: " + spriteCity);
			
			cityImage.collection = spriteCity.collection;
			cityImage.spriteId = spriteCity.spriteId;
			cityImage.color = spriteCity.color;
		}
		
		firstTime = true;
	}
	
	/// <summary>
	/// The stored best score must still be the value from before this run. For that reason Start
	/// calls this before saveData overwrites the best score. Characters without a case here, and a
	/// screen reached with no level data, get no medal bonus.
	/// </summary>
	public int calculateBonusMedalDna() {
		if(data.levelData == null) return 0;
		switch(data.currentCharacter) {
			case ECharacter.CHARACTER_DINO:
				return getBonusDNAPerMedal(data.levelData.scoreDino);
			case ECharacter.CHARACTER_NAGA:
				return getBonusDNAPerMedal(data.levelData.scoreNaga);
			case ECharacter.CHARACTER_FLY:
				return getBonusDNAPerMedal(data.levelData.scoreFly);
			case ECharacter.CHARACTER_BEAR:
				return getBonusDNAPerMedal(data.levelData.scoreBear);
			case ECharacter.CHARACTER_HYDRA:
				return getBonusDNAPerMedal(data.levelData.scoreHydra);
			default:
				print("Character not found: " + this);
				return 0;
		}
	}
	
	/**
	 * Calcula y asigna la posición x de la medalla en función de su puntuación
	 * relativa y el tamaño de la barra.
	 * */
	public void setMedals() {
		// calcula el máximo valor posible de la barra en plano
		float barLenght = cityBar.GetBounds().size.x;
				
		// Medalla de oro
		vectorT = medalGold.transform.localPosition;
		// The gold position always reduces to the full bar length. The other medals sit at their
		// fraction of the gold target. For example, with silver at 0.9 of gold, silver lands at
		// 90% of the bar from the bar's origin.
		vectorT.x = cityBar.transform.localPosition.x + objetiveScoreGold*barLenght/objetiveScoreGold;
		medalGold.transform.localPosition = vectorT;
		
		// Medalla de plata
		vectorT = medalSilver.transform.localPosition;
		vectorT.x = cityBar.transform.localPosition.x + objetiveScoreSilver*barLenght/objetiveScoreGold;
		medalSilver.transform.localPosition = vectorT;
		
		// Medalla de bronze
		vectorT = medalBronze.transform.localPosition;
		vectorT.x = cityBar.transform.localPosition.x + objetiveScoreBronze*barLenght/objetiveScoreGold;
		medalBronze.transform.localPosition = vectorT;
	}
	
	/// <summary>
	/// Only medals that this run crosses for the first time pay a bonus. The bronze, silver and
	/// gold tiers pay 25, 50 and NUMBER_OF_ENEMIES_FOR_DNA (100) respectively. For example, a
	/// stored best below bronze plus a run that reaches silver gives 25 + 50 = 75. A stored best
	/// already at or above gold gives 0.
	/// </summary>
	public int getBonusDNAPerMedal(int bestScore) {
		int dna = 0;
		
		if(bestScore < data.levelProperties.scoreBronze) {
			if(fScore >= data.levelProperties.scoreBronze) dna += 25;
			if(fScore >= data.levelProperties.scoreSilver) dna += 50;
			if(fScore >= data.levelProperties.scoreGold) dna += NUMBER_OF_ENEMIES_FOR_DNA;
		}
		else if(bestScore < data.levelProperties.scoreSilver) {
			if(fScore >= data.levelProperties.scoreSilver) dna += 50;
			if(fScore >= data.levelProperties.scoreGold) dna += NUMBER_OF_ENEMIES_FOR_DNA;
		}
		else if(bestScore < data.levelProperties.scoreGold) {
			if(fScore >= data.levelProperties.scoreGold) dna += NUMBER_OF_ENEMIES_FOR_DNA;
		}
		
		return dna;
	}
	
	// Almacena los datos finales de puntuación y dna conseguidos
	public void saveData() {
		// Solo guardamos cuando venimos de jugar
		// (No cuando venimos de la pantalla de seleccion de nivel)
		if(data.levelData != null) {
			switch(data.currentCharacter) {
				case ECharacter.CHARACTER_DINO:
					if(fScore > data.levelData.scoreDino) data.levelData.scoreDino = fScore;
					break;
				case ECharacter.CHARACTER_NAGA:
					if(fScore > data.levelData.scoreNaga) data.levelData.scoreNaga = fScore;
					break;			
				case ECharacter.CHARACTER_FLY:
					if(fScore > data.levelData.scoreFly) data.levelData.scoreFly = fScore;
					break;
				case ECharacter.CHARACTER_BEAR:
					if(fScore > data.levelData.scoreBear) data.levelData.scoreBear = fScore;
					break;
				case ECharacter.CHARACTER_HYDRA:
					if(fScore > data.levelData.scoreHydra) data.levelData.scoreHydra = fScore;
					break;
				default:
					print("Character not found for score");
					break;
			}
	
			// Solo marca como completado el nivel si obtiene el bronce
			if(fScore >= data.levelProperties.scoreBronze) data.levelData.completed = true;
			
			// registra el evento de fin de fase con los datos de monstruo y puntuación
			Dictionary<string, string> eventProperties = new Dictionary<string, string>();
         	// The event name combines the mode and the level name, and the payload holds the
         	// character and the score.
         	eventProperties.Add("monster", string.Empty + save.currentCharacter);
         	eventProperties.Add("score", string.Empty + fScore);
			T6WavesAPIManager.recordEvent("ON_STAGE_END_" + save.currentMode + "_" + data.levelProperties.name, eventProperties);
			
			// suma a lo acumulado el dna logrado y lo almacena
			save.dna += fTotalDNA;
			save.saveData();
		}
	}
	/**
	 * Update
	 */
	private void Update () {
		// mira si acaba el conteo de puntuación
		if(loopScoreAudio && finalScoreSound != null && !finalScoreSound.isPlaying) {
			finalScoreSound.Play();
		}
		
		// Activa el boton de go back con la tecla esc
		if (Input.GetKeyDown(KeyCode.Escape) && backButtonScript.enabled) {
			backButtonHandler();
		}
	}
	/**
	 * Controlador del botón para volver a la pantalla de selección del nivel
	 */
	public void backButtonHandler() {
		// vuelve a la pantalla de selección del modo de juego
		switch(save.currentMode) {
		case SaveDataManager.ECurrentMode.NORMAL:
			Application.LoadLevel("selectStageMenu");
			break;
		case SaveDataManager.ECurrentMode.SURVIVAL:
			Application.LoadLevel("selectStageMenu");
			break;
		case SaveDataManager.ECurrentMode.CHALLENGE:
			Application.LoadLevel("selectStageMenu");
			break;
		default:
			Application.LoadLevel("selectStageMenu");
			break;
		}
	}
	/**
	 * Controlador del botón para repetir el nivel de juego
	 */
	public void retryButtonHandler() {
		// Retry goes through the upgrade menu instead of loading the stage directly.
		Application.LoadLevel("upgradeMonsterMenu");
	}
	/**
	 * Añade al texto de puntuación final la puntuación obtenida por el player
	 */
	public void updateScoreText(int score) {
		finalScoreNumberText.text = "" + score;
		finalScoreNumberText.Commit();
	}
	/**
	 * Manejador del evento de fin de conteo para la puntuación
	 * */
	public void completedScoreTextHandler() {
		float time;
		if(fEnemiesDNA == 0) time = 0;
		else time = 0.25f;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", fEnemiesDNA,
			"time", time,
			"onupdatetarget", this.gameObject,
			"onupdate", "updateEnemiesDNAText",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedEnemiesDNATextHandler"));
	}
		/**
	 * Añade al texto del dna obtenido por derrotar enemigos
	 */
	public void updateEnemiesDNAText(int dna) {
		finalDNAEnemyNumberText.text = "" + dna;
		finalDNAEnemyNumberText.Commit();
	}
	/**
	 * Manejador del evento de fin de conteo para el dna obtenido por derrotar enemigos
	 * */
	public void completedEnemiesDNATextHandler() {
		float time;
		if(fScoreDNA == 0) time = 0;
		else time = 0.25f;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", fScoreDNA,
			"time", time,
			"onupdatetarget", this.gameObject,
			"onupdate", "updateScoreDNAText",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedScoreDNATextHandler"));
	}
	/**
	 * Añade al texto del dna obtenido por alcanzar puntuación un número mínimo
	 */
	public void updateScoreDNAText(int dna) {
		finalDNAScoreNumberText.text = "" + dna;
		finalDNAScoreNumberText.Commit();
	}
	/**
	 * Manejador del evento de fin de conteo para el dna por puntuacion 
	 * obtenido al alcanzar puntuación un número mínimo
	 * */
	public void completedScoreDNATextHandler() {
		float time;
		if(fCollectedDNA == 0) time = 0;
		else time = 0.25f;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", fCollectedDNA,
			"time", time,
			"onupdatetarget", this.gameObject,
			"onupdate", "updateCollectedDNAText",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedCollectedDNATextHandler"));
	}
	/**
	 * Añade al texto del dna obtenido por las gemas recogidas en el juego
	 */
	public void updateCollectedDNAText(int dna) {
		finalDNACollectedNumberText.text = "" + dna;
		finalDNACollectedNumberText.Commit();
	}
	/**
	 * Manejador del evento de fin de conteo para la dna obtenido 
	 * por las gemas recogidas en el juego
	 * */
	public void completedCollectedDNATextHandler() {
		float time;
		// A multiplier of 1 means no combo bonus, so the displayed value jumps straight to x1. The
		// value is rounded for display only, but floor already makes it a whole number.
		if(fComboMultiplicatorDNA <= 1) time = 0;
		else time = 0.25f;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", Mathf.RoundToInt(fComboMultiplicatorDNA),
			"time", time,
			"onupdatetarget", this.gameObject,
			"onupdate", "updateComboMultDNAText",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedComboMultDNATextHandler"));
	}
	/**
	 * Añade al texto el multiplicador por combo del dna
	 */
	public void updateComboMultDNAText(int dna) {
		finalDNAComboMultNumberText.text = "x" + dna;
		finalDNAComboMultNumberText.Commit();
	}
	/**
	 * Manejador del evento de fin de conteo para el multiplicador por combo de dna
	 * */
	public void completedComboMultDNATextHandler() {
		float time;
		if(fMedalDNA == 0) time = 0;
		else time = 1f;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", fMedalDNA,
			"time", time,
			"onupdatetarget", this.gameObject,
			"onupdate", "updateMedalBonusText",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedMedalBonusTextHandler"));
	}
	/**
	 * Manejador del evento de fin de conteo para el dna por conseguir medallas
	 * */
	public void completedMedalBonusTextHandler() {
		float time;
		if(fTotalDNA == 0) time = 0;
		else time = 1f;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", fTotalDNA,
			"time", time,
			"onupdatetarget", this.gameObject,
			"onupdate", "updateTotalDNAText",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedTotalDNATextHandler"));
	}
	/**
	 * Añade al texto del dna total obtenido en el juego
	 */
	public void updateTotalDNAText(int dna) {
		finalDNATotalText.text = "" + dna;
		finalDNATotalText.Commit();
	}
	/**
	 * Añade al texto del dna obtenido extra por la consecución de las medallas
	 */
	public void updateMedalBonusText(int dna) {
		finalDNAMedalBonusText.text = "" + dna;
		finalDNAMedalBonusText.Commit();
	}
	/**
	 * Manejador del evento de fin de conteo para el dna total obtenido en el juego
	 * */
	public void completedTotalDNATextHandler() {
		// Desactiva el sonido de conteo de puntuación
		loopScoreAudio = false;
		
		// The hash has no "onupdatetarget" key, so the update message goes to gameObject, which is
		// this object. The fade sets the alpha of the score tab button from 0 to 1, and completion
		// then enables that button.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f,
			"to", 1f,
			"time", 0.25f,
			"updateToDNAScreen", this.gameObject,
			"onupdate", "updateToDNAScreen",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedToDNAScreenHandler"));
	}
	/**
	 * Cambia de pestaña de la pantalla de dna a la de la ciudad
	 * para mostrar la puntuación conseguida y permitir retornar a la selección
	 * de nivel o repetir el nivel
	 */
	public void changeToScoreScreenHandler() {
		// Only the first switch to the score tab runs the count-down and the bar-filling sequence.
		// Later switches just fade the buttons in.
		if(firstTime) {
			iTween.MoveTo(finalScore.gameObject, iTween.Hash(
				"y", .35f,
				"time", 0.25,
				"islocal", true,
				"oncompletetarget", this.gameObject,
				"oncomplete", "completedChangeDNAScreenFirstTimeHandler"));
			
			// The flag is cleared at once, so a second press during the move cannot start the
			// count-down again.
			firstTime = false;
		}
		else {
			iTween.MoveTo(finalScore.gameObject, iTween.Hash(
				"y", .35f,
				"time", 0.25,
				"islocal", true,
				"oncompletetarget", this.gameObject,
				"oncomplete", "completedChangeDNAScreenHandler"));
		}
		iTween.MoveTo(finalScoreNumber.gameObject, iTween.Hash(
			"y", .35f,
			"time", 0.25,
			"islocal", true
			));
		iTween.MoveTo(finalTitle.gameObject, iTween.Hash(
			"y", .75f,
			"time", 0.25,
			"islocal", true
			));
		iTween.MoveTo(DNAScreen.gameObject, iTween.Hash(
			"x", -2f,
			"time", 0.25,
			"islocal", true
			));
		iTween.MoveTo(scoreScreen.gameObject, iTween.Hash(
			"x", 0,
			"time", 0.25,
			"islocal", true
			));
		
		// Desactiva el botón de cambio de pantalla
		scoreScreenButtonScript.enabled = false;
	}
	/**
	 * Cambia de pestaña de la ciudad a la del dna
	 * para mostrar el dna conseguido y permitir la navegación a la pantalla
	 * de la ciudad
	 */
	public void changeToDNAScreenHandler() {
		iTween.MoveTo(finalScore.gameObject, iTween.Hash(
			"y", 0.1065929f,
			"time", 0.25,
			"islocal", true,
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedChangeScoreScreenHandler"));
		iTween.MoveTo(finalScoreNumber.gameObject, iTween.Hash(
			"y", 0.1065929f,
			"time", 0.25,
			"islocal", true
			));
		iTween.MoveTo(finalTitle.gameObject, iTween.Hash(
			"y", 0.4f,
			"time", 0.25,
			"islocal", true
			));
		iTween.MoveTo(DNAScreen.gameObject, iTween.Hash(
			"x", 0,
			"time", 0.25,
			"islocal", true
			));
		iTween.MoveTo(scoreScreen.gameObject, iTween.Hash(
			"x", 2f,
			"time", 0.25,
			"islocal", true
			));
		
		// The displayed score is restored to the full value, because the count-down on the score
		// tab left it showing 0.
		updateScoreText(fScore);
		
		// Desactiva los botones de vuelta 
		// y cambio de pantalla
		retryButtonScript.enabled = false;
		backButtonScript.enabled = false;
		dnaScreenButtonScript.enabled = false;
	}
	/**
	 * Hace aparecer la pestaña de score actualizada e inicia los controladores
	 */
	public void completedChangeDNAScreenHandler() {
		// Hace aparecer la pestaña de puntuación
		updateToScoreScreen(1);
		completedToScoreScreenHandler();
	}
	/**
	 * Comienza el conteo decreciente de la puntuación y al acabar 
	 * continúa con el conteo de puntuación del player
	 */
	public void completedChangeDNAScreenFirstTimeHandler() {
		
		// Lanza el sonido de conteo de puntuación sólo si hay puntuación que sumar
		if(fScore > 0) {
			loopScoreAudio = true;
		}
		
		// Comienza el conteo decreciente de la puntuación obtenida
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", fScore,
			"to", 0,
			"time", 3f,
			"updateToDNAScreen", this.gameObject,
			"onupdate", "updateScoreTextWithBar",
			"oncompletetarget", this.gameObject,
			"oncomplete", "completedScoreToZeroHandler"));
		
		// inicia el shake de la ciudad
		Vector3 shakeVector = new Vector3(0.01f, 0.01f, 0.0f);
		iTween.ShakePosition(cityGroup.gameObject, shakeVector, 3.0f);
	}
	/**
	 * Calcula el tamaño de la barra de progreso según la puntuación restante
	 * */
	 
	public void updateScoreTextWithBar(int score) {
		// actualiza la puntuación
		updateScoreText(score);
		
		// actualiza la barra de progreso
		Vector3 barVector = cityBar.transform.localScale;
		// The bar shows how much score has already been consumed, not how much remains. For
		// example, with fScore 60000 and 45000 still displayed, 15000 has been consumed. Against a
		// target of 60000, that gives a bar scale of 0.25.
		score = fScore - score;
		barVector.x = score*1f / objetiveScore ;
		
		// acota el valor máximo para la barra
		if (barVector.x >= 1f)
			barVector.x = 1f;
		
		cityBar.transform.localScale = barVector;
		
		// comprueba los hitos de puntuación para el cambio de la figura del marco
		// de la ciudad
		if (barVector.x >= 0.25f && barVector.x < 0.5f) {
			if (cityFrame.anim.GetClipIdByName("frame2") != cityFrame.clipId) {
				cityFrame.Play("frame2");
				crackedCristalSound.Play();
			}
		}
		else if (barVector.x >= 0.5f && barVector.x < 0.75f) {
			if (cityFrame.anim.GetClipIdByName("frame3") != cityFrame.clipId) {
				cityFrame.Play("frame3");
				crackedCristalSound.Play();
			}
		}
	}
	/**
	 * Manejador del evento de fin de conteo decreciente de la puntuación
	 * */
	public void completedScoreToZeroHandler() {
		// Desactiva el sonido de conteo de puntuación
		loopScoreAudio = false;
		
		// Si el marco de la ciudad se rompe totalmente se muestra el sello de destruido
		// y se acaba el juego
		if(cityBar.transform.localScale.x >= 1.0f) {
			// The renderer check prevents the stamp and explosion from playing again if this
			// handler is reached twice.
			if(!cityDestroyed.renderer.enabled) {
				cityDestroyed.renderer.enabled = true;
				iTween.ScaleTo(cityDestroyed.gameObject, iTween.Hash(
					"x", .75f,
					"y", .75f,
					"z", .75f,
					"time", 0.1f,
					"oncompletetarget", this.gameObject,
					"oncomplete", "completedDestroyedStampHandler"));
			}
		}
		// Si no, se para el conteo decreciente se acaba el juego
		else completedChangeDNAScreenHandler();
	}
	/**
	 * Manejador del evento de fin de la animación del sello de destruido
	 * */
	public void completedDestroyedStampHandler() {
		// sacude la camara con una amplitud vertical
		CameraManager cameraManager = Camera.mainCamera.GetComponent<CameraManager>();
		// The arguments to shakeCamera are passed as they stand. Only the second one is nonzero.
		cameraManager.shakeCamera(0f, 0.5f, 0f, 0.2f);
		explosionSound.Play();
		
		completedChangeDNAScreenHandler();
	}
	/**
	 * Manejador del evento de fin del cambio a la pestaña de dna
	 * */
	public void completedChangeScoreScreenHandler() {
		// Hace aparecer la pestaña de dna
		updateToDNAScreen(1);
		completedToDNAScreenHandler();
	}
	/**
	 * Ajusta la pantalla de dna en el alpha indicado
	 */
	public void updateToDNAScreen(float alpha) {
		// fadeColor is shared with updateToScoreScreen, so its alpha reflects whichever of the two
		// ran last.
		fadeColor.a = alpha;
		scoreScreenSpriteScript.color = fadeColor;
	}
	/**
	 * Activa el botón de cambio de pantalla
	 */
	public void completedToDNAScreenHandler() {
		scoreScreenButtonScript.enabled = true;
	}
	/**
	 * Ajusta la pantalla de score en el alpha indicado
	 */
	public void updateToScoreScreen(float alpha) {
		// The retry and back buttons only become visible here. In Start they are set to alpha 0
		// and disabled.
		fadeColor.a = alpha;
		dnaScreenSpriteScript.color = fadeColor;
		backSpriteScript.color = fadeColor;
		retrySpriteScript.color = fadeColor;
	}
	/**
	 * Activa los botones de la pestaña de puntuación
	 */
	public void completedToScoreScreenHandler() {
		// This is the only place that enables the retry and back buttons. Escape in Update waits
		// for this as well.
		retryButtonScript.enabled = true;
		backButtonScript.enabled = true;
		dnaScreenButtonScript.enabled = true;
	}
}
