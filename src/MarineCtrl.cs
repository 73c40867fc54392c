using UnityEngine;
using System.Collections;

/// <summary>
/// Marine enemy driven by two coroutines: CheckMonsterState picks a state every 0.2 s and
/// MonsterAction applies it every frame until death.
/// </summary>
public class MarineCtrl : MonoBehaviour {
	public enum MonsterState{idle, trace, attack, die, patrol};
	public MonsterState monsterState = MonsterState.idle;
	//추적 사정거리
	private float traceDist = 15.0f;
	//공격 사정거리
	private float attackDist = 6.0f;
	//사망 여부
	private bool isDie = false;
	//Transform 컴포넌트 캐시용 변수
	private Transform monsterTr;
	
	private Transform playerTr;
	//애니메이션 제어용 Animator 컴포넌트를 저장할 변수
	private Animator _animator;
	//---게임매니저---
	private GameMgr _gameMgr;
	//네비게이션 에이전트 컴포넌트를 저장할 변수
	public NavMeshAgent nvAgent;
	//애니메이션 상태 파라미터의 해시값을 미리 추출
	private int hashGoHit = Animator.StringToHash("Base Layer.goHit");
	private int hashDie = Animator.StringToHash("Base Layer.die");

	public GameObject bloodEffect;
	public GameObject bloodDecal;
	
	public int hp;

	public Transform firePos;
	public GameObject laser;
	/// <summary>
	/// 99 starts above any real index, so the marine idles until ChangePatrolPoint first picks a
	/// point.
	/// </summary>
	private int randomPosIdx  = 99;
	public float delayTime = 0.0f;
	//marine 이 이동할 패트롤 정지 지점들을 저장하기 위한 배열 변수 points
	public Transform[] points;
	
	//레이저로 Player를 히트 중인지 저장하는 변수
	private bool isHitTrace = false;
	private bool isSeen = false;
	public AudioClip fireSfx;
	public AudioClip hitSfx;
	public AudioClip dieSfx;

	private void Start()
	{
		hp = 10;
		
		_gameMgr = GameObject.Find("GameManager").GetComponent<GameMgr>();
		monsterTr = GetComponent<Transform>();//몬스터의 tr정보를 로딩
		//추적 대상인 Player의 Transform  할당
		playerTr = GameObject.FindWithTag("Player").GetComponent<Transform>();
		
		nvAgent = gameObject.GetComponent<NavMeshAgent>();
		nvAgent.destination = playerTr.position;
		// GetComponentsInChildren includes the SpawnPoint transform itself at index 0, which is
		// why patrol indices start at 1.
		points = GameObject.Find("SpawnPoint").GetComponentsInChildren<Transform>();
		//애니메이터 컴포넌트를 추출해 변수에 할당
		_animator = GetComponent<Animator>();
		
		//일정한 시간마다 몬스터의 행동상태를 체크하는 코루틴 함수 실행
		StartCoroutine(CheckMonsterState());
		//몬스터의 상태에 따라 몬스터의 동작을 수행하는 코루틴 함수 실행
		StartCoroutine(MonsterAction());
		// Runs alongside the state coroutines; all of them stop when MonsterDie or OnPlayerDie
		// calls StopAllCoroutines.
		StartCoroutine(ChangePatrolPoint());
		StartCoroutine(SoundFire());
	}
	
	void Update(){
		//Ray를 정면 방향으로 발사
		Ray ray = new Ray(transform.position + Vector3.up * 1.0f, transform.forward);
		//Ray를 화면에 그려 레이의 진행 방향을 확인
		Debug.DrawRay(ray.origin, ray.direction * 100.0f, Color.red);
		//주인공이 레이에 히트된 경우 isHit으로 변경
		RaycastHit hit;//레이저에 히트된 결과 얻기
		// When the ray hits nothing, isHitTrace keeps its last value instead of resetting.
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
		// isSeen is only ever set here or in OnDamage; it is cleared only when CheckMonsterState
		// finds the player out of range.
		if(Physics.Raycast(rayPlayer, out hitPlayer, 100.0f)){
			// Vector3.Angle returns 0 to 180 degrees, so this accepts anything within 120 degrees
			// on either side of forward.
			if(hitPlayer.collider.name == "Player" && angleBetweenPlayer < 120.0f){//몬스터의 시계는 120도
				isSeen = true;
			}
		}
		
		// IsHit and IsDie are cleared once their animator state is entered, so each trigger plays
		// only once.
		if(_animator.GetCurrentAnimatorStateInfo(0).nameHash == hashGoHit){
			_animator.SetBool("IsHit", false);
		}
		if(_animator.GetCurrentAnimatorStateInfo(0).nameHash == hashDie){
			_animator.SetBool("IsDie", false);
		}
	}
	
	void OnEnable(){
		//PlayerCtrl 스크립트에서 선언된 전달자에 함수를 연결
		PlayerCtrl.OnPlayerDie += OnPlayerDie;  //등록 Event Chaining
	}
	
	void OnDisable(){
		//전달자에 연결된 함수를 해제
		PlayerCtrl.OnPlayerDie -= OnPlayerDie; //등록 해제 Event Chaining
	}

	IEnumerator ChangePatrolPoint(){
		while(!isDie){
			yield return new WaitForSeconds(8.0f + Random.Range(0.0f, 5.0f));
			// The upper bound is exclusive, so the values are 1 to Length+2. The top two fall
			// outside the array, which makes the marine idle instead of patrolling for that round.
			randomPosIdx = Random.Range(1, points.Length + 3);
		}
	}
	
	//공격시 사운드를 낸다.
	IEnumerator SoundFire(){
		while(!isDie){
			// delayTime builds up only while attacking, so the 0.65 s threshold adds a wind-up
			// before the first shot sound.
			if(_animator.GetBool("IsAttack") && delayTime > 0.65f){
				StartCoroutine(PlaySfx(fireSfx));
				
				yield return new WaitForSeconds(0.5f);
			}
			else{
				yield return null;
			}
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
			// Within 2.5 m the marine attacks even if it has not seen the player.
			if(dist < 2.5f){
				monsterState = MarineCtrl.MonsterState.attack;
			}
			else if(dist <= attackDist && (isSeen == true)){
				if(isHitTrace){
					monsterState = MarineCtrl.MonsterState.attack;
				}
				else{
					monsterState = MarineCtrl.MonsterState.trace;
				}
			}
			else if(dist <= traceDist && (isSeen == true)){//추적
				monsterState = MarineCtrl.MonsterState.trace;
			}
			else{
				isSeen = false;
				// An index past the end means the marine has no patrol target and stays idle.
				if(randomPosIdx >= points.Length){
					monsterState = MarineCtrl.MonsterState.idle;
				}
				else{
					monsterState = MarineCtrl.MonsterState.patrol;
				}
			}
		}
		yield return null;
	}
	
	IEnumerator MonsterAction()
	{
		while(!isDie){
			switch(monsterState){
			case MonsterState.idle:
				nvAgent.Stop();
				_animator.SetBool("IsTrace", false);
				_animator.SetBool("IsAttack", false);
				// Resetting delayTime here restarts the attack wind-up whenever the marine leaves
				// the attack state.
				delayTime = 0.0f;
				break;
			case MonsterState.trace:
				nvAgent.destination = playerTr.position;
				_animator.SetBool("IsTrace", true);
				_animator.SetBool("IsAttack", false);
				delayTime = 0.0f;
				break;
			case MonsterState.attack:
				nvAgent.Stop();
				_animator.SetBool("IsAttack", true);
				_animator.SetBool("IsTrace", false);
				monsterTr.LookAt(playerTr);
				// Both SoundFire and MarineLaserBeam wait for this to pass 0.65 before they fire.
				delayTime += Time.deltaTime;
				break;
			case MonsterState.patrol:
				if(randomPosIdx >= points.Length){
				}
				else{
					// Exact float equality almost never holds, so in practice the marine keeps
					// heading toward the point.
					if( points[randomPosIdx].position.x == monsterTr.position.x && points[randomPosIdx].position.z == monsterTr.position.z){
						monsterState = MarineCtrl.MonsterState.idle;
						break;
					}
					nvAgent.destination = points[randomPosIdx].position;
					_animator.SetBool("IsTrace", true);
					_animator.SetBool("IsAttack", false);
				}
				break;
			}
			yield return null;
		}
	}
	//몬스터가 총에 맞아 사망했을 때 호출하는 함수
	public void MonsterDie()
	{
		//몬스터의 상태를 사망상태로 변경
		_gameMgr.marineNumber--;
		float dist = Vector3.Distance(monsterTr.position, playerTr.position);
		// Each full 2 m of distance adds 10 on top of the base 50, e.g. 9 m gives 50 + (int)4.5*10
		// = 90.
		_gameMgr.score += 50 + (int)(dist*0.5f)*10;
		_gameMgr.ChangeLabel();
		
		
		// The tag change lets other code tell this body apart from a living enemy during the 5 s
		// before it is destroyed.
		this.gameObject.tag = "Dead";
		_gameMgr.killedMarine++;
		//모든 코루틴을 정지시킨다
		StopAllCoroutines();
		isDie = true;
		monsterState = MonsterState.die;
		nvAgent.Stop();
		_animator.SetBool("IsDie", true);//정말 죽었을 때
		
		// Moving the collider centre 10 m down takes the body out of rays and hits while the death
		// animation plays.
		GetComponent<CapsuleCollider>().center = new Vector3(0, -10.0f, 0);
		//플레이어 게임이 남은 몬스터에 대한 수
		_gameMgr.currentEnemyNum--;
		//5초뒤에 화면에서 레코드 삭제(객체)
		Destroy(this.gameObject, 5.0f);

	}

	IEnumerator AfterDie(){
		yield return new WaitForSeconds(5.0f);
		
		GetComponent<CapsuleCollider>().center = new Vector3(0, -10.0f, 0);
		
		Destroy(this.gameObject);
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
		float _scale = Random.Range(0.5f, 1.5f);
		_blood2.transform.localScale = new Vector3(_scale, 1f, _scale);
		
		Destroy(_blood2, 5.0f);
		
		yield return null;
	}
	
	//주인공 캐릭터가 사망했을 때 PlayerCtrl 클래스에서 호출할 함수 등록
	void OnPlayerDie()
	{
		//몬스터의 상태를 체크하는 코루틴 정지
		StopAllCoroutines();
		//추적 정지
		nvAgent.Stop();
		//애니메이터의 애니메이션을 정지
		_animator.SetBool("IsAttack", false);
		_animator.SetBool("IsTrace", false);
		//몬스터의 상태를 체크하는 IDLE로 변경
		monsterState = MonsterState.idle;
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
			// A hit on a marine that is not chasing points it at a real patrol point, 1 to
			// Length-1.
			randomPosIdx = Random.Range(1, points.Length);
		}
		
		// _params[0] is the hit position and _params[1] the damage, boxed as int; any other types
		// make these casts throw.
		hp -= (int)_params[1];
		float dist = Vector3.Distance(monsterTr.position, playerTr.position);
		// Every hit scores 1 plus one point per full 2 m of distance, e.g. 7 m gives 1 + 3 = 4.
		_gameMgr.score += 1 + (int)(dist*0.5f);
		_gameMgr.ChangeLabel();
		if(hp <= 0){
			// The death sound starts after MonsterDie has stopped all coroutines, so it still
			// plays.
			MonsterDie();
			StartCoroutine(PlaySfx(dieSfx));
		}
		
		// Range(1,5) on ints returns 1 to 4, so the hit reaction has a one-in-four chance.
		if(Random.Range(1,5) == 1){
			StartCoroutine(PlaySfx(hitSfx));
			_animator.SetBool("IsHit", true);
		}
	}
	
	IEnumerator PlaySfx(AudioClip _clip){
		_gameMgr.PlaySfx(transform.position, _clip);
		yield return null;
	}
}
