/*
 * Test suite with empty setup, teardown and test methods.
 */
using UnityEngine;

public class TestUtil : UnityTest {
    protected override void Setup () {
        
    }
    protected override void TearDown () {

	}
    public void TestTime()
    {
    }
    public void TestDecodeEncode()
    {
    
    }
}
