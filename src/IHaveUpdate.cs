/// <summary> Что-то, что обновляется каждый кадр в TimersManager. </summary>
internal interface IHaveUpdate {
    /// <summary> Advances by dt seconds; false once finished. </summary>
    bool DoUpdate(float dt);
}
