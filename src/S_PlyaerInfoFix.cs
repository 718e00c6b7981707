 /// <summary>
 /// Struct holding a single float update time.
 /// </summary>
 public struct S_PlyaerInfoFix
 {
	public float updateTime;
}
