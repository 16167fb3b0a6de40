// Bolt-generated property object (plain C#): the Attributes object of ICreatureState; a change runs the callbacks on its path and its parent's.
using Bolt;

public class CreatureAttributes : NetworkObject
{
    float _HP_max;
    public float HP_max
    {
        get { return _HP_max; }
        set
        {
            if (_HP_max == value) return;
            _HP_max = value;
            Changed("HP_max");
        }
    }

    float _HP_cur;
    public float HP_cur
    {
        get { return _HP_cur; }
        set
        {
            if (_HP_cur == value) return;
            _HP_cur = value;
            Changed("HP_cur");
        }
    }

    float _ST_max;
    public float ST_max
    {
        get { return _ST_max; }
        set
        {
            if (_ST_max == value) return;
            _ST_max = value;
            Changed("ST_max");
        }
    }

    float _ST_cur;
    public float ST_cur
    {
        get { return _ST_cur; }
        set
        {
            if (_ST_cur == value) return;
            _ST_cur = value;
            Changed("ST_cur");
        }
    }
}
