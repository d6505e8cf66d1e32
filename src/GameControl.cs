using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityStandardAssets.ImageEffects;

using UnityEngine.Networking;

public class GameControl : MonoBehaviour {

	public GameObject[] figsLP;
	public GameObject[] figsHP;
	public Color[] cols;
	public Transform cam;

	public GameObject explosion;
	public GameObject bombLP;
	public GameObject bombHP;

	public AudioClip plop;
	public AudioClip koin;
	public AudioClip start;
	public AudioClip finish;

	float alignval = 0.22f;
	float speed = 1f;
	bool blink = true;

	int increment = 5;

	public static GameObject bombToExplode = null;

	public static bool relaxMode;

	public static bool gameOver;

	int [] levs;

    List<GameObject> figures;
	List<int> fignums;

	AudioSource myAudio;

	List<bool> blinking;
	List<bool> built;
	// Velocidad de giro de cada figura
	List<float> bouncerate;

	float lastTime;

	int ceiling;
	List<GameObject> blocked;

	int level;
	int figsqty;
	bool bounce;
	bool bounceHard;
	bool lowPoly;

	bool beep;

	bool bombOn = false;

	// Efectos que se desactivan en el modo de render rapido
	Bloom myBloom;
	MotionBlur myBlur;

	int builtCount=0, prevBuiltCount=0;
	
	// Use this for initialization
	void Start () {

		InputManager.SetPad();
		
		gameOver = false;

		ceiling = 20;
		CameraControl.angleLimit = 60f;
		levs = new int[5];
		figures = new List<GameObject>();
		fignums = new List<int>();
		blinking = new List<bool>();
		built = new List<bool>();
		bouncerate = new List<float>();
		blocked = new List<GameObject>();
		myAudio = GetComponent<AudioSource>();
		myAudio.volume = UISettings.volumeFX;
		myAudio.PlayOneShot(start, UISettings.volumeFX);
		lastTime = 0;
		builtCount = 0;
		UIAbout.coincharged = false;
		UISettings.score = 0; // Iniciamos el puntaje
		bombToExplode = null;

		lowPoly = UISettings.fasterRender;

		if(UISettings.fasterRender){
			myBloom = cam.GetComponent<Bloom>();
			myBlur = cam.GetComponent<MotionBlur>();
			myBloom.enabled = false;
			myBlur.enabled = false;
		}

		relaxMode = UISettings.relaxMode;
		
		beep = UISettings.alignHelp;

		// Seleccionamos el nivel de velocidad
		if(UISettings.selectionLevel == 0){
			bounce = false;
			bounceHard = false;
			increment = 5;
		}

		if(UISettings.selectionLevel == 1){
			bounce = true;
			bounceHard = false;
			increment = 10;
		}

		if(UISettings.selectionLevel == 2){
			bounce = false;
			bounceHard = true;
			increment = 15;
		}

		// Vemos si es relaxmode para crear la lista de figuras de una vez
		if(relaxMode){
			UIScores.posted = true;
			CameraControl.angleLimit = 90f;

			figsqty = 30;

			for(int j=0; j<figsqty; j++){
				blinking.Add(false);
				built.Add(false);
				if(bounce || bounceHard)
					bouncerate.Add(Random.Range(-50f, 50f));
				figures.Add(null);
				fignums.Add(-1);
				CreateNewFigure(j);
			}
		}else{
			figsqty = 0;
			UIScores.posted = false;
		}
	}

	void CreateNewFigure(int figNum){

		// Creacion de la bomba: solo una a la vez y nunca en relaxMode
		if(Random.Range(0, 10) == 5 && !bombOn && !relaxMode)
		{
			if(lowPoly) figures[figNum] = Instantiate(bombLP);
			else figures[figNum] = Instantiate(bombHP);

			bombOn = true;
			// A fignum of -1 marks a bomb. The input loop skips these, and AnimateVanish explodes
			// them in white instead of gathering the pieces.
			fignums[figNum] = -1;
		}
		else{
			int chosenFig;

			if(lowPoly) chosenFig = Random.Range(0, figsLP.Length);
			else chosenFig = Random.Range(0, figsHP.Length);

			if(lowPoly) figures[figNum] = Instantiate(figsLP[chosenFig]);
			else figures[figNum] = Instantiate(figsHP[chosenFig]);
				
			fignums[figNum] = chosenFig;

			// Coloreamos cada cubito de acuerdo a su figura
			foreach (Transform item in figures[figNum].transform)
				item.GetComponent<MeshRenderer>().material.color = cols[chosenFig];

			// Algunas figuras son PowerUp y se pintan de blanco
			if(Random.Range(0, 10) == 5 & !relaxMode){
				// The "(PowerUp)" name suffix is what the power-up clearing later matches on.
				// Removing it gives the plain type name.
				figures[figNum].name = figures[figNum].name.Replace("(Clone)", "(PowerUp)");
				foreach (Transform item in figures[figNum].transform)
					item.GetComponent<MeshRenderer>().material.color = Color.white;

			}

			SpreadFigure(figNum);

		}

		if(relaxMode)
			figures[figNum].transform.position = new Vector3(Random.Range(-5, 5),
															4f - figNum * (8f / figsqty),
															Random.Range(-5, 5));
		
		else
			figures[figNum].transform.position = new Vector3(Random.Range(-5, 5),
															-25f,
															Random.Range(-5, 5));

		
		RotateFigure(figNum);

		if(bounce || bounceHard)
			bouncerate[figNum] = Random.Range(-50f, 50f);
	}

	// Update is called once per frame
	void Update () {

		if(gameOver) return;

		// Se crean figuras continuamente, pero no en relaxMode
		if(!relaxMode){			
			// A new figure spawns on the very first frame and then every 4 - level*0.4 seconds, so
			// the interval is 4 s at level 0 and 1.6 s at level 6.
			if(lastTime == 0 && Time.time == 0 || (Time.time - lastTime) > 4 - level*0.4){
				
				lastTime = Time.time;

				blinking.Add(false);
				built.Add(false);
				// These lists run in parallel, so one index names the same figure in all of them.
				// Every list must grow together.
				bouncerate.Add(0f);
				figures.Add(null);
				fignums.Add(-1);
				
				CreateNewFigure(figures.Count - 1);

				// figsqty only grows outside relax mode, so vanished figures keep their slots.
				figsqty = figures.Count;
			}
		}

		bool blinkEnable = false;

		// Hacemos que las figuras se muevan
		for (int i=0; i < figsqty; i++) {

			if(figures[i] && figures[i].activeSelf){

				if(!relaxMode && !blocked.Contains(figures[i]) && !built[i]){
					figures[i].transform.position += new Vector3(transform.position.x,
																Time.deltaTime * speed,
														  		transform.position.z);

					//Preguntamos si una figura ya no puede seguir
					if(figures[i].transform.position.y > ceiling){
						blocked.Add(figures[i]);
						// The ceiling starts at 20 and drops by one for each figure that gets
						// stuck, so the game ends once it falls below -19, which takes 40 stuck
						// figures.
						if(--ceiling < -19) StartCoroutine(GameOver());
					}
				}

				if(bounceHard)
					figures[i].transform.Rotate(Vector3.up * Time.deltaTime * bouncerate[i], Space.World);
				else if(bounce){
					// Rotamos solo de izquierda a derecha
					// Para el control de la rotacion de la parte vertical
					Quaternion tempQuat = figures[i].transform.localRotation;
					// RotateAround both moves and turns the figure. Restoring the saved rotation
					// keeps only the orbit about the origin.
					figures[i].transform.RotateAround(Vector3.zero, Vector3.up, Time.deltaTime*bouncerate[i]);
					figures[i].transform.rotation = tempQuat;
				}

				// Preguntamos si una de las figuras esta alineada con la camara
				if(!built[i]){
					Vector3 figForward = figures[i].transform.rotation * new Vector3(0, 0, 1);
					Vector3 camForward = cam.rotation * new Vector3(0, 0, 1);

					// Magnitud de la diferencia de ambos vectores
					// La magnitud, si son paralelos, es o < alignval o > 2 - alignval
					if((figForward - camForward).magnitude < alignval ||
					   (figForward + camForward).magnitude < alignval)
					{
						blinkEnable = true;	

						if(blink && !blinking[i]) StartCoroutine(BlinkFigure(i));
						// hacemos beep si lo pide el jugador
						if(beep && !myAudio.isPlaying){ myAudio.loop = true; myAudio.Play();}
					}
				}

				// Si ya fue construida, mantenemos el loop del audio
				if(built[i]) blinkEnable = true;
			}
		}

		// If no figure is aligned or built in this frame, the beep is allowed to end after its
		// current loop.
		if(!blinkEnable) myAudio.loop = false;

		// Si alguien aprieta alguna tecla, controlamos las figuras
		if(Input.GetMouseButtonUp(0) || 
		Input.GetKeyUp("up") || Input.GetKeyUp("down") || 
		Input.GetKeyUp("left") || Input.GetKeyUp("right")||
		InputManager.GetButtonUp("DPU", 1)||InputManager.GetButtonUp("DPD", 1)||
		InputManager.GetButtonUp("DPL", 1)||InputManager.GetButtonUp("DPR", 1)||
		Input.GetButtonDown("Action")||InputManager.GetButtonDown("A", 1)
		){

			for (int i=0; i < figsqty; i++) {

				// Si la figura no esta construida y no es bomba
				if(figures[i] && !built[i] && fignums[i] > -1){
					Vector3 figForward = figures[i].transform.rotation * new Vector3(0, 0, 1);
					Vector3 camForward = cam.rotation * new Vector3(0, 0, 1);

					// Magnitud de la diferencia de ambos vectores
					// La magnitud, si son paralelos, es o < alignval o > 2 - alignval
					if((figForward - camForward).magnitude < alignval ||
					   (figForward + camForward).magnitude < alignval)
					{
						// Si estan alineadas marcamos como construidas
						built[i] = true;


						// Si esta entre las bloqueadas...
						if(blocked.Contains(figures[i])){
			                // Creamos espacio
			                int index = blocked.IndexOf(figures[i]);
			                // Figures are added to blocked in the order they got stuck. Clearing
			                // one frees it and every figure stuck after it, and raises the ceiling
			                // by that count. With 5 blocked and index 2, the ceiling rises by 3
			                // and 3 entries are removed.
			                ceiling += blocked.Count - index;
			                blocked.RemoveRange(index, blocked.Count - index);
						}

						// Aumentamos en puntaje por cada vez que vanishea
						UISettings.score += increment;
						builtCount++;

						StartCoroutine(AnimateVanish(i));

						// Si es PowerUp eliminamos todas las figuras de su mismo tipo
						if(figures[i].name.Contains("PowerUp")){
							string figtype = figures[i].name;
							figtype = figtype.Replace("(PowerUp)", ""); // Vemos el tipo de la figura normal
							// Eliminamos todas las figs que sean del mismo tipo
							for (int w=0; w < figsqty; w++)
								if(figures[w] && figures[w].activeSelf && !built[w] && figures[w].name.Contains(figtype) && figures[w] != figures[i] ){
									// Las marcamos como construidas
									built[w] = true;

									// Si esta entre las bloqueadas...
									if(blocked.Contains(figures[w])){
						                // Creamos espacio
						                int index = blocked.IndexOf(figures[w]);
						                ceiling += blocked.Count - index;
						                blocked.RemoveRange(index, blocked.Count - index);
									}

									// Aumentamos en puntaje por cada vez que vanishea
									UISettings.score += increment;
									builtCount++;

									StartCoroutine(AnimateVanish(w));
								}
						}

						CheckScore();
					}
				}
			}
		}

		// veamos si hay una bomba lista para explotar
		if(bombToExplode != null){
			GameObject pivot = bombToExplode;
			bombToExplode = null;
			// obtenemos el fignum
			int figNum = figures.IndexOf(pivot);
			bombOn = false;

			// Animamos la bomba
			StartCoroutine(AnimateVanish(figNum));

			for (int i=0; i < figsqty; i++) {
				// Vemos cuales figs estan a un rango de 8 unidades de distancia
				if(figures[i] && figures[i].activeSelf && !built[i] && figures[i] != pivot){
					// Every active figure within 8 units of the bomb is cleared and scored.
					if((pivot.transform.position - figures[i].transform.position).magnitude <= 8){
						// Las marcamos como construidas
						built[i] = true;

						// Si esta entre las bloqueadas...
						if(blocked.Contains(figures[i])){
			                // Creamos espacio
			                int index = blocked.IndexOf(figures[i]);
			                ceiling += blocked.Count - index;
			                blocked.RemoveRange(index, blocked.Count - index);
						}

						// Aumentamos en puntaje por cada vez que vanishea
						UISettings.score += increment;
						builtCount++;

						StartCoroutine(AnimateVanish(i));
					}
				}
			}

			CheckScore();
		}


		// Vemos si el prelevel del modo relax terminó
		if(relaxMode){

			// Vemos si todas las figuras fueron completadas
			bool levelEnded = true;
			for (int i=0; i < figsqty; i++)
				if(!built[i])
					levelEnded = false;
			// Relax mode ends only when every figure has been built.
			if(levelEnded)	StartCoroutine(GameOver());
		}

		// Vemos si el user completó las 20 primeras figuras para decidir continuar el juego

		if(UIAbout.unlocked || UIAbout.koins > 0){
			// Si es usuario enterprise o tiene monedas suficientes y no ha sido cobrada..
			if(!UIAbout.coincharged && UIAbout.koins > 0 && builtCount >= 20 && prevBuiltCount < 20){
				StartCoroutine(checkPPPRegister());
			}

		}else if(builtCount >= 20 && prevBuiltCount < 20){	
			StartCoroutine(GameOver());
		}

		// This must stay after the access checks, otherwise the crossing of 20 would never be
		// seen.
		prevBuiltCount = builtCount;
	}

	void CheckScore(){
		// The score grows in steps of 5, 10 or 15, so rest can land on any multiple of 5.
		int rest = UISettings.score % 200;

		if(UISettings.score >= 50){
			level = 1;
			speed = 1.0f;
			alignval = 0.19f;
		}
		if(UISettings.score >= 100){
			level = 2;
			speed = 1.4f;
			alignval= 0.16f;
		}
		if(UISettings.score >= 150){
			level = 3;
			speed = 2f;
			alignval= 0.13f;
		}
		if(UISettings.score >= 200){
			level = 4;
			speed = 2.8f;
			alignval= 0.10f;
		}
		if(UISettings.score >= 250){
			level = 5;
			speed = 4f;
			alignval= 0.07f;
		}
		if(UISettings.score >= 300){
			level = 6;
			speed = 5.2f;
			alignval= 0.04f;
		}

		// rest >= 0 always holds, so from 400 on the level first drops back to 4 and the next two
		// checks raise it again. The score then cycles every 200: 400–449 gives level 4, 450–499
		// level 5, 500–599 level 6, and 600 starts at level 4 again.
		if(UISettings.score >= 400 && rest >= 0){
			level = 4;
			speed = 2.8f;
			alignval= 0.10f;
		}
		if(UISettings.score >= 400 && rest >= 50){
			level = 5;
			speed = 4f;
			alignval= 0.07f;
		}
		if(UISettings.score >= 400 && rest >= 100){
			level = 6;
			speed = 5.2f;
			alignval= 0.04f;
		}
	}

	/// <summary>
	/// The figure first gathers its pieces for 0.5 s and then spins for 0.8 s. rotvel grows by 50
	/// every frame.
	/// </summary>
	IEnumerator AnimateVanish(int figNum){
		float startTime = Time.time;

		Color fignumcolor = new Color();
		// Si no es bomba, juntamos sus piezas; la bomba explota en blanco
		if(fignums[figNum] != -1){
			// Animacion de juntar las piezas de la figura
			while((Time.time - startTime) < 0.5){
				foreach (Transform item in figures[figNum].transform){
					item.localPosition = new Vector3(item.localPosition.x, item.localPosition.y,
													Mathf.Lerp(item.localPosition.z, 0, (Time.time - startTime)*2));
					
					//tomamos el color de la pieza
					var mesh = item.GetComponent<MeshRenderer>();
					fignumcolor = mesh.material.color;
				}
					

				yield return null;
			}
		}
		else fignumcolor = Color.white;
		
		// Ahora aceleramos la figura
		startTime = Time.time;
		float rotvel = 50;

		while((Time.time - startTime) < 0.8){
			rotvel += 50;
			if(figures[figNum].name.Contains("Circle")) figures[figNum].transform.Rotate(Vector3.up * Time.deltaTime * rotvel);
			else figures[figNum].transform.Rotate(Vector3.forward * Time.deltaTime * rotvel);
			
			yield return null;
		}

		myAudio.loop = false;

		// Fuera del modo relax desactivamos la figura y mostramos la explosión
		if(!relaxMode){
			// In relax mode the figure stays visible, and only a sound plays.
			figures[figNum].SetActive(false);
			// Animacion de explosión
			foreach( ParticleSystem item in Instantiate(explosion, figures[figNum].transform.position, figures[figNum].transform.rotation).GetComponentsInChildren<ParticleSystem>()){
				ParticleSystem.MainModule main = item.main;
				main.startColor = fignumcolor;
			}
		}else{
			myAudio.PlayOneShot(plop, UISettings.volumeFX);
		}

	}

	// Establecemos el random inicial de una figura, esta debe tener por lo menos 2 niveles
	// de altura
	void SpreadFigure(int figNum){

		// The five depths are drawn from -4..3 and kept distinct, so every piece of a figure sits
		// at its own depth. levs keeps its values between calls, and the loops only redraw entries
		// that collide with an earlier one.
		levs[0] = Random.Range(-4, 4 );
		
		while(levs[1] == levs[0])
			levs[1] = Random.Range(-4, 4 );

		while(levs[2] == levs[0] || levs[2] == levs[1])
			levs[2] = Random.Range(-4, 4 );

		while(levs[3] == levs[0] || levs[3] == levs[1] || levs[3] == levs[2])
			levs[3] = Random.Range(-4, 4 );

		while(levs[4] == levs[0] || levs[4] == levs[1] || levs[4] == levs[2] || levs[4] == levs[3])
			levs[4] = Random.Range(-4, 4 );

		// asignamos la altura
		int i = 0;
		foreach (Transform item in figures[figNum].transform){
			// At most five child pieces are supported, because levs has five entries.
			item.localPosition = new Vector3(item.localPosition.x, item.localPosition.y, levs[i]);
			i++;
		}
	}

	// Rotacion inicial al azar de una figura
	void RotateFigure(int figNum){

		// La figura no puede estar alineda con la camara inicialmente
		Vector3 figForward = new Vector3(0, 1, 0);

		// En relaxMode buscamos una orientacion que no este alineada
		if(relaxMode){
			// Generamos orientaciones al azar
			figures[figNum].transform.rotation = Random.rotation;

			// Vemos si se alinea, del mismo modo
			figForward = figures[figNum].transform.rotation * new Vector3(0, 0, 1);
			Vector3 camForward = cam.rotation * new Vector3(0, 0, 1);
			// La magnitud, si son paralelos, es o < alignval o > 2 - alignval
			while((figForward - camForward).magnitude < alignval ||
				  (figForward + camForward).magnitude < alignval)
			{
				// Generamos orientaciones al azar
				figures[figNum].transform.rotation = Random.rotation;

				// Vemos si se alinea, del mismo modo
				figForward = figures[figNum].transform.rotation * new Vector3(0, 0, 1);
				camForward = cam.rotation * new Vector3(0, 0, 1);
			}

		}else if(level == 0){
			// At level 0 the figure only turns about Y, so its forward stays horizontal.
			figures[figNum].transform.eulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
		}else{
			// Generamos orientaciones al azar mientras vayan en el rango de alguno de los niveles
			do{
				figures[figNum].transform.rotation = Random.rotation;
				figForward = figures[figNum].transform.rotation * new Vector3(0, 0, 1);

			}while(Vector3.Angle(figForward, new Vector3(0, 1, 0 )) < 90 - level*10 ||
			       Vector3.Angle(figForward, new Vector3(0, 1, 0 )) > 90 + level*10);
		}
	}

	IEnumerator BlinkFigure(int figNum){

		blinking[figNum] = true;
		// BlinkFigure also assumes at most five pieces per figure.
		Color [] tempCols = new Color[5];

		// Guardamos esos colores
		int count = 0;
		foreach (Transform item in figures[figNum].transform)
			tempCols[count++] = item.GetComponent<MeshRenderer>().material.color;

		float startTime = Time.time;

		// el pestañeo dura 1.5 segundos
		while((Time.time - startTime) < 1.5){
			count = 0;

			// Si el elemento no existe, esperamos un cuadro
			if(figNum >= figures.Count || !figures[figNum]) yield return null;

			foreach (Transform item in figures[figNum].transform){
				// The sine has a 3 s period, so over the 1.5 s blink the brightening rises from 0
				// to 0.4 at 0.75 s and falls back to 0.
				float alpha = 0.4f * Mathf.Sin((Time.time - startTime) * Mathf.PI * (2f/3));
				item.GetComponent<MeshRenderer>().material.color = new Color(alpha, alpha, alpha, alpha) + tempCols[count];
			}

			yield return null;
		}

		// Los dejamos en su color original
		if(figNum >= figures.Count || !figures[figNum]) yield return null;

		count = 0;
		foreach (Transform item in figures[figNum].transform)
			item.GetComponent<MeshRenderer>().material.color = tempCols[count++];

		blinking[figNum] = false;
	}

	IEnumerator GameOver(){
		// Play the finish audio
		gameOver = true;
		myAudio.PlayOneShot(finish, UISettings.volumeFX);

		// This gives the finish sound 3 s to play before the scene changes.
		yield return new WaitForSeconds(3);

		// Si es enterprise no se cobra y continua el juego
		if(UIAbout.unlocked || UIAbout.koins > 0){
			// Si estamos en el juego normal, mostramos los scores
			// Si no, continuamos
			if(!relaxMode)
				SceneManager.LoadScene("Scores");
		}else{
			UISettings.score = 0;
			SceneManager.LoadScene("About");
		}
	}

	IEnumerator checkPPPRegister () {

		string response = "";

		int saldo = 0;

		WWWForm verifyform = new WWWForm();
		verifyform.AddField("id", "null");
		verifyform.AddField("Key", PlayerPrefs.GetString("KeyCode", ""));

		UnityWebRequest w = UnityWebRequest.Post(UIAbout.thepaddress, verifyform);
		yield return w.SendWebRequest();

		if (w.result == UnityWebRequest.Result.ConnectionError || w.result == UnityWebRequest.Result.ProtocolError) {
			response = "Error";
			
		}else {

			response = w.downloadHandler.text;

			if(response != null && response != ""){
				response = response.Replace("<br", "");
				// After "<br" is removed, the reply is split on '>'. Field 1 is the identity and
				// field 2 is the balance, so "a<br>b<br>3" becomes "a>b>3" and gives
				// ["a","b","3"].
				string[] totsMails = response.Split('>');

				int parsedSaldo;
				if(totsMails.Length > 2 && int.TryParse(totsMails[2], out parsedSaldo)){
					response = totsMails[1];
					saldo = parsedSaldo;
				}else{
					response = "Error";
				}
			}
		}

		w.Dispose();

		if(response == null){
			// 2do intento despues de 2 segundos
			yield return new WaitForSeconds(2.0f);
			w = UnityWebRequest.Post(UIAbout.thepaddress, verifyform);
			yield return w.SendWebRequest();

			if (w.result == UnityWebRequest.Result.ConnectionError || w.result == UnityWebRequest.Result.ProtocolError) {
				response = "Error";
			}else {
				response = w.downloadHandler.text;

				if(response != null && response != ""){
					response = response.Replace("<br", "");
					string[] totsMails = response.Split('>');

					int parsedSaldo;
					if(totsMails.Length > 2 && int.TryParse(totsMails[2], out parsedSaldo)){
						response = totsMails[1];
						saldo = parsedSaldo;
					}else{
						response = "Error";
					}
				}
			}

			w.Dispose();
		}// fin if response null

		// Si hubo error, no hay monedas
		if(response == "Error"){
			UIAbout.koins = 0;
		}

		// Obtenemos las direcciones del equipo
		string[] historiales;
		// Si es mobile, solo tiene 1 mac
		if(PlayIntroSound.mobile) historiales = new string [1]; 
		else historiales = MacFinder.GetMacAddress();

		// Si es 'admin' O esta ppp registrado y se cobra una moneda
		if(Containss(historiales, response.ToUpper()) || response == SystemInfo.deviceUniqueIdentifier){

			if(saldo < 1){
				UIAbout.koins = 0;
			}else{

				// Cargamos el formulario de cobro
				
				verifyform = new WWWForm();
				verifyform.AddField("id", "null");
				verifyform.AddField("Key", PlayIntroSound.thecode);

				w = UnityWebRequest.Post(UIAbout.theppaddress, verifyform);
				yield return w.SendWebRequest();

				if (w.result != UnityWebRequest.Result.ConnectionError && w.result != UnityWebRequest.Result.ProtocolError) {
					// The local coin count is set to the server balance minus one only after the
					// charge request succeeds. coincharged keeps the charge from repeating in this
					// game.
					UIAbout.koins = saldo -1;
					UIAbout.coincharged = true;
					this.GetComponent<AudioSource>().clip = koin;
					this.GetComponent<AudioSource>().volume = UISettings.volumeFX;
					this.GetComponent<AudioSource>().Play();
				}

				w.Dispose();
			}
		}

	}

	/// <summary>
	/// This is a linear search with exact, case-sensitive string equality.
	/// </summary>
	bool Containss(string [] arreglo, string palabra){
		bool contiene = false;
		for(int i=0; i< arreglo.Length; i++){
			if(arreglo[i] == palabra) contiene = true;
		}
		return contiene;
	}
}
