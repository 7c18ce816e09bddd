// Stands in for the small unit-test plug-in's base class: runs a suite's Test* methods and counts its assertions.
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;

// The game's UnityTest.cs holds the result types (TestResult, TestMessage, SuiteResults, UnityTestException).
public class UnityTest {
	TestResult current;

	protected virtual void Setup() { }

	protected virtual void TearDown() { }

	protected void AssertTrue(bool condition) { Check(condition, "Expected true"); }

	protected void AssertFalse(bool condition) { Check(!condition, "Expected false"); }

	// Numbers of different types compare by value (2 equals 2L and 2.0).
	protected void AssertEqual(object expected, object actual) {
		bool same = Equals(expected, actual);
		if (!same && IsNumber(expected) && IsNumber(actual)) same = Convert.ToDouble(expected) == Convert.ToDouble(actual);
		Check(same, "Expected <" + expected + "> but was <" + actual + ">");
	}

	static bool IsNumber(object o) {
		return o is int || o is long || o is short || o is byte || o is uint || o is ulong || o is float || o is double || o is decimal;
	}

	// A failed assertion is recorded and ends the test.
	void Check(bool ok, string message) {
		if (current == null) {
			if (!ok) throw new UnityTestException();
			return;
		}
		current.assertions++;
		if (ok) return;
		current.assertionsFailed++;
		current.messages.Add(new TestMessage(message, new StackTrace(2, true), null));
		throw new UnityTestException();
	}

	// Runs every public parameterless void method whose name starts with "Test", each between Setup and TearDown.
	public SuiteResults Run() {
		ArrayList results = new ArrayList();
		foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
			if (!m.Name.StartsWith("Test") || m.GetParameters().Length != 0 || m.ReturnType != typeof(void)) continue;
			TestResult result = new TestResult(GetType(), m, new ArrayList());
			current = result;
			try {
				Setup();
				m.Invoke(this, null);
			} catch (Exception e) {
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				if (!(inner is UnityTestException)) {
					result.assertionsFailed++;
					result.messages.Add(new TestMessage(inner.GetType().Name + ": " + inner.Message, null, inner));
				}
			} finally {
				try {
					TearDown();
				} finally {
					current = null;
					result.Done();
				}
			}
			results.Add(result);
		}
		return new SuiteResults(GetType(), "", results);
	}
}
