using UnityEngine;
using Bolt;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Скрипт-компонент для создания объектов с разным функционалом (сундуки, двери и так далее).
/// </summary>
public class UsableObject : MonoBehaviour
{
#if UNITY_EDITOR
    #region Отладка
    [CustomPropertyDrawer(typeof(UsableObject))]
    public class MyCustomDraw : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty prop, GUIContent label)
        {
            EditorGUI.BeginProperty(position, label, prop);
            position = EditorGUI.PrefixLabel(position, label);
            EditorGUILayout.BeginVertical();
            if(EditorGUILayout.ToggleLeft("Edit Object", prop.FindPropertyRelative("EDITOR_OBJECT").boolValue))
            {
                ((UsableObject)prop.serializedObject.targetObject).gameObject.AddComponent<ObjectsManagement>().Init((UsableObject)prop.serializedObject.targetObject);
                prop.FindPropertyRelative("EDITOR_OBJECT").boolValue = false;
                prop.serializedObject.ApplyModifiedProperties();
            }
            else
            {
                var icon = prop.FindPropertyRelative("Icon");
                EditorGUILayout.PropertyField(icon, new GUIContent("Миниатюра UO"));
                if (icon.objectReferenceValue)
                    EditorGUILayout.LabelField(((Sprite)icon.objectReferenceValue).name, GUILayout.Width(EditorGUIUtility.labelWidth * 2.5f), GUILayout.Height(EditorGUIUtility.singleLineHeight * 2));

                EditorGUILayout.PropertyField(prop.FindPropertyRelative("SFX_OnTriggerEnter"), new GUIContent("Звук при взаимодействии", "Звук, который проигрывается при входе в триггер, требующий использования."));
                EditorGUILayout.PropertyField(prop.FindPropertyRelative("SFX_OnUse"), new GUIContent("Звук при использовании"));
                EditorGUILayout.PropertyField(prop.FindPropertyRelative("disableButtonOnUse"), new GUIContent("Отключить кнопку после использования"));
                EditorGUILayout.PropertyField(prop.FindPropertyRelative("AudioFromIUO"), new GUIContent("Проигрывание аудио с помощью IUO"));
                EditorGUILayout.PropertyField(prop.FindPropertyRelative("customUO_PhotonController"), new GUIContent("Кастомный контроллер связи UO через сеть"));
                EditorGUILayout.PropertyField(prop.FindPropertyRelative("_IUO"), true);
            }
            EditorGUILayout.EndVertical();
            EditorGUI.EndProperty();
        }
    }
    #endregion
#endif
    /// <summary>
    /// Иконка объекта.
    /// </summary>
    public Sprite Icon;
    /// <summary>
    /// Звук при активации
    /// </summary>
    public AudioClip SFX_OnUse;
    public AudioClip SFX_OnTriggerEnter;
    public bool AudioFromIUO;
    /// <summary>
    /// Игровой менеджер.
    /// </summary>
    private GameManager GM;
    [HideInInspector]
    public IUO _IUO;
    public bool EDITOR_OBJECT;
    /// <summary>
    /// Кастомный контроллер передачи данных UO.
    /// </summary>
    public UsableObjectPhotonController customUO_PhotonController;
    /// <summary>
    /// Отключить после использования.
    /// </summary>
    public bool disableButtonOnUse = true;

    private void Awake()
    {
        if (EDITOR_OBJECT) { return; }
        if (customUO_PhotonController)
            customUO_PhotonController.customUO = this;
        GM = GameManager.Instance;
        _IUO = GetComponentInChildren<IUO>();
    }
    private void Start()
    {
        if (EDITOR_OBJECT) { return; }
        _IUO.Initialize();
        _IUO.UO = this;
    }
    public void OnUse() //Проигрывается как только игрок нажал (Bolt Command c SendEvent)
    {
        if (EDITOR_OBJECT) { return; }
        if (BoltNetwork.IsConnected)
        {
            UsableObjectPhotonController splayer = customUO_PhotonController != null ? customUO_PhotonController : GetComponent<UsableObjectPhotonController>();
            if (splayer)
            {
                splayer.SendEvent_UO();
                return;
            }
        }
        OnUseRPC();
    }
    public void OnUseRPC()
    {
        if (_IUO.target && _IUO.target.HP_cur <= 0f) return;


        if (!AudioFromIUO && SFXController.Instance && SFX_OnUse)
            SFXController.Instance.PlaySFX(SFX_OnUse, transform.position);

        _IUO.OnUse();
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (EDITOR_OBJECT) { return; }
        if (BoltNetwork.IsConnected && collision.CompareTag("Player") && !collision.gameObject.GetComponent<BoltEntity>().IsOwner) //not compare for pet - npc, etc
            return;

        if (collision.CompareTag("Player") && _IUO.Condition(collision.GetComponent<Creature>()))
        {
            if (DialogueSystem.Instance == null || !DialogueSystem.Instance.show)
            {
                if (!AudioFromIUO && SFXController.Instance && SFX_OnUse)
                    SFXController.Instance.PlaySFX(SFX_OnTriggerEnter, SFXController.Instance.transform.position);

                GM.SetIUO(this);
                _IUO.target = collision.GetComponent<Creature>();
            }
        }
        _IUO.OnEnter(collision.gameObject);
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (EDITOR_OBJECT) { return; }
        if (collision.CompareTag("Player") && collision.GetComponent<Creature>() == _IUO.target)
        {
            _IUO.target = null;
            GM.CheckIUO(this);
            _IUO.OnExit();
        }
    }
    private void OnDestroy()
    {
        if (EDITOR_OBJECT) { return; }
        GM.CheckIUO(this);
    }
}
