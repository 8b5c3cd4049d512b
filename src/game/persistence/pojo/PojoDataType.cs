namespace game.persistence.pojo
{
    public enum PojoDataType
    {
        STRING,
        INTEGER,
        LONG,
        FLOAT
    }
}
