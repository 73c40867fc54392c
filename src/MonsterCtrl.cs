using UnityEngine;
using System.Collections;

/// <summary>
/// Flame-thrower enemy, with the same state machine as MarineCtrl plus torch particle control.
/// </summary>
public class MonsterCtrl : MonoBehaviour {
	//몬스터의 상태를 정의
	public enum MonsterState{idle, trace, attack, die, patrol};
	public MonsterState monsterState = MonsterState.idle;

	//추적 사정거리
	private float traceDist = 20.0f;
	//공격 사정거리
	private float attackDist = 6.0f;
	//사망 여부
	private bool isDie = false;
	//Transform 컴포넌트 캐시용 변수
	private Transform monsterTr;
	
	private Transform playerTr;
	//애니메이션 제어용 Animator 컴포넌트를 저장할 변수
	private Animator _animator;
	private GameMgr _gameMgr;
	//네비게이션 에이전트 컴포넌트를 저장할 변수
	public NavMeshAgent nvAgent;
	//애니메이션 상태 파라미터의 해시값을 미리 추출
	private int hashGoHit = Animator.StringToHash("Base Layer.goHit");
	private int hashDie = Animator.StringToHash("Base Layer.die");

	public GameObject bloodEffect;
	public GameObject bloodDecal;
	
	public int hp;

	public GameObject torch0In;
	public GameObject torch0Out;
	public GameObject torch1In;
	public GameObject torch1Out;
	//몬스터가 이동할 패트롤 정지 지점들을 저장하기 위한 배열 변수 points
	public Transform[] points;
	
	//레이저로 Player를 히트 중인지 저장하는 변수
	private bool isHitTrace = false;
	private bool isSeen = false;
	private int randomPosIdx  = 99;
	
	public AudioClip fireSfx;
	public AudioClip hitSfx;
	public AudioClip dieSfx;
	
	/// <summary>
	/// Tracks the state from the previous frame so that idle and attack entry actions run once, not
	/// every frame.
	/// </summary>
	public MonsterState prevState;

	private void Start()
	{
		hp = 20;
		
		_gameMgr = GameObject.Find("GameManager").GetComponent<GameMgr>();
		monsterTr = GetComponent<Transform>();//몬스터의 tr정보를 로딩
		//추적 대상인 Player의 Transform  할당
		playerTr = GameObject.FindWithTag("Player").GetComponent<Transform>();
		
		//gameObject.FindWithTag() : tag값으로 gameobject를 찾아 돌려줌
		//GetComponent<클래스명>() : 해당 클래스명을 가진 컴포넌트를 찾아 수행
		nvAgent = gameObject.GetComponent<NavMeshAgent>();
		nvAgent.destination = playerTr.position;
		points = GameObject.Find("SpawnPoint").GetComponentsInChildren<Transform>();
		//애니메이터 컴포넌트를 추출해 변수에 할당
		_animator = GetComponent<Animator>();
		
		//일정한 시간마다 몬스터의 행동상태를 체크하는 코루틴 함수 실행
		StartCoroutine(CheckMonsterState());
		//몬스터의 상태에 따라 몬스터의 동작을 수행하는 코루틴 함수 실행
		StartCoroutine(MonsterAction());
		
		StartCoroutine(ChangePatrolPoint());
		//처음에 끈다
		StopTorch();
		StartCoroutine(SoundFire());
	}
	void Update(){
		//Ray를 정면 방향으로 발사
		Ray ray = new Ray(transform.position + Vector3.up * 1.0f, transform.forward);
		//Ray를 화면에 그려 레이의 진행 방향을 확인
		Debug.DrawRay(ray.origin, ray.direction * 100.0f, Color.red);
		//주인공이 레이에 히트된 경우 isHit으로 변경
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 100.0f)){
			if(hit.collider.name == "Player"){
				isHitTrace = true;
			}
			else{
				isHitTrace = false;
			}
		}

		//몬스터가 인지하는 범위를 Vector의 각도와 Raycast모두 처리
		Vector3 seen = (playerTr.position - transform.position);
		float angleBetweenPlayer = Vector3.Angle(seen, transform.forward);
		Ray rayPlayer = new Ray(transform.position + Vector3.up * 1.0f, (playerTr.position - transform.position)); //위로1.0m정도에서 눈을 위치시킴
		RaycastHit hitPlayer;
		if(Physics.Raycast(rayPlayer, out hitPlayer, 100.0f)){
			if(hitPlayer.collider.name == "Player" && angleBetweenPlayer < 120.0f){//몬스터의 시계는 120도
				isSeen = true;
			}
		}
		if(_animator.GetCurrentAnimatorStateInfo(0).nameHash == hashGoHit){
			_animator.SetBool("IsHit", false);
		}
		if(_animator.GetCurrentAnimatorStateInfo(0).nameHash == hashDie){
			_animator.SetBool("IsDie", false);
			// The torches are switched off again once the death animation starts, since they may
			// still be burning.
			StopTorch();
		}
	}
	//주인공 캐릭터가 사망했을 때 PlayerCtrl 클래스에서 호출할 함수 등록
	void OnEnable(){
		//PlayerCtrl 스크립트에서 선언된 전달자에 함수를 연결
		PlayerCtrl.OnPlayerDie += OnPlayerDie;  //등록 Event Chaining
	}
	void OnDisable(){
		//전달자에 연결된 함수를 해제
		PlayerCtrl.OnPlayerDie -= OnPlayerDie; //등록 해제 Event Chaining
	}

	//주인공 캐릭터가 사망했을 때 PlayerCtrl 클래스에서 호출할 함수
	void OnPlayerDie()
	{
		//몬스터의 상태를 체크하는 코루틴 정지
		StopAllCoroutines();
		//추적 정지
		nvAgent.Stop();
		//애니메이터의 애니메이션을 정지
		_animator.SetBool("IsAttack", false);
		_animator.SetBool("IsTrace", false);
		// Unlike MarineCtrl, monsterState is left unchanged here; this has no effect because the
		// coroutines have already stopped.
		StopTorch();
	}

	//패트롤 포인트 바꾸기
	IEnumerator ChangePatrolPoint(){
		while(!isDie){
			yield return new WaitForSeconds(8.0f + Random.Range(0.0f, 5.0f));
			// As with the marine, the two values above the last index mean an idle round.
			randomPosIdx = Random.Range(1, points.Length + 3);
		}
	}
	
	//몬스터의 상태를 감시하는 코루틴 함수
	IEnumerator CheckMonsterState()
	{
		while(!isDie)
		{
			//0.2초 동안 대기하는 동안 제어권을 메인루프로 양보
			yield return new WaitForSeconds(0.2f);
			//몬스터와 주인공 사이의 거리 측정
			float dist = Vector3.Distance(monsterTr.position, playerTr.position);
			//몬스터와 주인공 캐릭터 사이의 거리가 공격 사정거리 안이면
			//IsAttack 파라미터를 true로 설정
			if(dist < 2.5f){
				monsterState = MonsterCtrl.MonsterState.attack;
			}
			else if(dist <= attackDist && isSeen == true){//몬스터가 주인공을 보고있으면
				if(isHitTrace){//몬스터가 주인공을 바라보고 있는지
					monsterState = MonsterCtrl.MonsterState.attack;
				}
				else{
					monsterState = MonsterCtrl.MonsterState.trace;
				}
			}
			else if(dist <= traceDist && isSeen == true){//추적
				monsterState = MonsterCtrl.MonsterState.trace;
			}
			else{
				isSeen = false;
				if(randomPosIdx >= points.Length){
					monsterState = MonsterCtrl.MonsterState.idle;
				}
				else{
					monsterState = MonsterCtrl.MonsterState.patrol;
				}
			}
		}
		yield return null;
	}
	//몬스터의행동을 수행하는 코루틴 함수
	IEnumerator MonsterAction()
	{
		while(!isDie){
			switch(monsterState){
			case MonsterState.idle:
				//switch문을 사용하는 경우는 fall-through를 방지하기위해 반드시 Break문을 넣어줘야한다

				nvAgent.Stop();//몬스터의 추적을 정지
				_animator.SetBool("IsTrace", false);//추적 모션을 수행하지 못하게
				_animator.SetBool("IsAttack", false);//공격 모션을 수행하지 못하게
				if(prevState != MonsterState.idle){
					Debug.Log("idle");
					StopTorch();
				}
				break;
			case MonsterState.trace:
				nvAgent.destination = playerTr.position;
				_animator.SetBool("IsTrace", true);
				_animator.SetBool("IsAttack", false);
				StopTorch();
				break;
			case MonsterState.attack:
				nvAgent.Stop();//몬스터의 추적을 정지
				_animator.SetBool("IsAttack", true);//공격 모션을 수행하게
				_animator.SetBool("IsTrace", false);//추적 모션을 수행하지 못하게
				//바래보기
				monsterTr.LookAt(playerTr);
				if(prevState != MonsterState.attack){
					Debug.Log("attack");
					// The 0.6 s delay lets the attack pose begin before the flames start. Leaving
					// the attack state before then cancels the ignition.
					StartCoroutine(FireTorch(0.6f));
				}
				break;
			case MonsterState.patrol:
				if(randomPosIdx >= points.Length){
				}
				else{
					// Truncating to int compares whole units, so the patrol ends once the agent is
					// in the same unit cell as the point.
					if((int)points[randomPosIdx].position.x == (int)monsterTr.position.x && 
						(int)points[randomPosIdx].position.z == (int)monsterTr.position.z){
						monsterState = MonsterState.idle;
						break;
					}
					nvAgent.destination = points[randomPosIdx].position;
					_animator.SetBool("IsTrace", true);//추적 모션을 수행하게
					_animator.SetBool("IsAttack", false);//사격 모션을 수행하지 못하게
				}
				break;

			}
			// Set after the switch, so the next frame sees this frame's state as the previous one.
			prevState = monsterState;
			yield return null;
		}
	}
	//공격시 사운드를 낸다.
	IEnumerator SoundFire(){
		while(!isDie){
			if(_animator.GetBool("IsAttack")){

				StartCoroutine(PlaySfx(fireSfx));
				
				// The interval between fire sounds varies from 0.5 s to 1 s.
				yield return new WaitForSeconds(0.5f + Random.Range(0.0f, 0.5f));
			}
			else{
				yield return null;
			}
		}

	}
	
	IEnumerator FireTorch(float waitTime){
		yield return new WaitForSeconds(waitTime);
		if(monsterState != MonsterState.attack) yield break;
		// particleEmitter is the legacy particle API and needs a legacy emitter on each torch
		// object.
		torch0In.particleEmitter.emit = true;
		torch0Out.particleEmitter.emit = true;
		torch1In.particleEmitter.emit = true;
		torch1Out.particleEmitter.emit = true;
		
		
		yield return null;
	}
	
	//불을 끈다오
	void StopTorch(){
		torch0In.particleEmitter.emit = false;
		torch0Out.particleEmitter.emit = false;
		torch1In.particleEmitter.emit = false;
		torch1Out.particleEmitter.emit = false;
	}
	
	IEnumerator StopAndFire(){
		torch0In.particleEmitter.emit = false;
		torch0Out.particleEmitter.emit = false;
		torch1In.particleEmitter.emit = false;
		torch1Out.particleEmitter.emit = false;
		// A 0.3 s break in the flames when hit during an attack, after which they restart if the
		// attack goes on.
		yield return new WaitForSeconds(0.3f);
		if(monsterState != MonsterState.attack) yield break;
		torch0In.particleEmitter.emit = true;
		torch0Out.particleEmitter.emit = true;
		torch1In.particleEmitter.emit = true;
		torch1Out.particleEmitter.emit = true;
	}
	
	//몬스터가 총에 맞아 사망했을 때 호출하는 함수
	public void MonsterDie()
	{
		//몬스터의 상태를 사망상태로 변경
		_gameMgr.firebatNumber--;
		float dist = Vector3.Distance(monsterTr.position, playerTr.position);
		_gameMgr.score += 50 + (int)(dist*0.5f)*10;
		_gameMgr.ChangeLabel();
		
		
		this.gameObject.tag = "Dead";
		_gameMgr.killedFirebat++;
		//모든 코루틴을 정지시킨다
		StopAllCoroutines();
		isDie = true;
		monsterState = MonsterCtrl.MonsterState.die;
		nvAgent.Stop();
		_animator.SetBool("IsDie", true);//정말 죽었을 때
		
		// Dropping the collider 10 m lets rays pass through the body before it is destroyed 5 s
		// later.
		GetComponent<CapsuleCollider>().center = new Vector3(0, -10.0f, 0);
		//플레이어 게임이 남은 몬스터에 대한 수
		_gameMgr.currentEnemyNum--;
		//5초뒤에 화면에서 레코드 삭제(객체)
		Destroy(this.gameObject, 5.0f);

	}
	
	IEnumerator CreateBloodEffect(Vector3 pos){
		//혈흔 효과
		GameObject _blood1 = (GameObject)Instantiate(bloodEffect, pos, Quaternion.identity);
		Destroy(_blood1, 2.0f);
		
		//바닥에 혈흔 생성 위치 계산
		Vector3 decalPos = monsterTr.position + (Vector3.up * 0.01f);
		
		//데칼의 회전 값을 불규칙하게 계산
		Quaternion decalRot = Quaternion.Euler(0, Random.Range(0, 360), 0);
		GameObject _blood2 = (GameObject)Instantiate(bloodDecal, decalPos, decalRot);
		
		//데칼의 크기 불규칙하게 생성
		float _scale = Random.Range(1.5f, 3.5f);
		_blood2.transform.localScale = new Vector3(_scale, 1f, _scale);
		
		Destroy(_blood2, 5.0f);
		
		yield return null;
	}

	//데미지가 누적되었을 때 몬스터의 HP를 교정하는 함수
	void OnDamage(object[] _params)
	{
		// A body that is already dead takes no more hits, so it is counted and scored once.
		if(isDie) return;
		//혈흔
		StartCoroutine(CreateBloodEffect((Vector3)_params[0]));
		
		//몬스터의 체력을 damage만큼 차감한다
		//몬스터의 체력이 0 이하인 경우 몬스터의 상태를 die로 변경
		isSeen = true;
		if(!_animator.GetBool("IsTrace")){
			randomPosIdx = Random.Range(1, points.Length);
		}
		
		float dist = Vector3.Distance(monsterTr.position, playerTr.position);
		// Hit score is added before the damage, so a killing hit also scores.
		_gameMgr.score += 1 + (int)(dist*0.5f);
		_gameMgr.ChangeLabel();
		hp -= (int)_params[1];
		if(hp <= 0){
			// The die sound is started before MonsterDie calls StopAllCoroutines; it still plays
			// because PlaySfx finishes in its first step.
			StartCoroutine(PlaySfx(dieSfx));
			MonsterDie();
		}
		
		if(Random.Range(1,5) == 1){
			StartCoroutine(PlaySfx(hitSfx));
			_animator.SetBool("IsHit", true);
		}
		
		
		//공격 중에 맞으면 화염방사 끊기
		if(monsterState == MonsterState.attack){
			StartCoroutine(StopAndFire());
		}
	}
	
	IEnumerator PlaySfx(AudioClip _clip){
		_gameMgr.PlaySfx(transform.position, _clip);
		yield return null;
	}
}
