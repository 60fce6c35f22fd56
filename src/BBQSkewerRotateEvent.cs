/*
 * Internal class without fields; creating one carries no data.
 */
using UnityEngine;

class BBQSkewerRotateEvent{}
