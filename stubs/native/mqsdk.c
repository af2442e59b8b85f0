/*
 * Stand-in for the 3D modeler's side of the plug-in interface (the modeler is not rebuilt).
 * It is the library that the proxy's DllImport("mqsdk") lines name: the document (objects,
 * vertices, faces, materials, vertex selection, one scene), visual objects, a hit test under one
 * fixed projection, user messages, plug-in settings and the proxy's string buffers. The same
 * library holds a stand-in of the Keynote station plug-in (product 3172082907, ID 44), which
 * answers the user messages sent to it. The host program (stubs/host) keeps its document here.
 */
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { float x, y, z; } MQPoint;
typedef struct { float r, g, b; } MQColor;
typedef struct { float u, v; } MQCoordinate;

#define MAX_POINTS 16

typedef struct {
	int count;
	int points[MAX_POINTS];
	MQCoordinate uv[MAX_POINTS];
	unsigned colors[MAX_POINTS];
	int material;
} Face;

typedef struct {
	char name[64];
	int vertexCount;
	MQPoint *vertices;
	unsigned char *selected;
	int faceCount;
	Face *faces;
	MQColor color;
	int colorEnabled;
} Object;

typedef struct {
	MQColor color;
	float alpha, diffuse, ambient, specular, power;
	char texture[260];
} Material;

typedef struct Document Document;
typedef struct { Document *document; } Scene;

struct Document {
	int objectCount;
	Object **objects;
	int materialCount;
	Material **materials;
	int visualCount;
	Object **visuals;
	Scene scene;
};

typedef struct { int opened; } Setting;

typedef struct {
	int HitType;
	MQPoint HitPos;
	int ObjectIndex, VertexIndex, LineIndex, FaceIndex;
} HitTestParam;

static int settingsOpened, settingsClosed;

/* The proxy's string buffers: the first pointer-size bytes hold a heap copy of the text. */
void *StringInit(void *s) { *(char **)s = NULL; return s; }
void *StringAssignCStr(void *s, const char *value)
{
	free(*(char **)s);
	*(char **)s = strdup(value);
	return s;
}
const char *StringGetCStr(void *s) { return *(char **)s ? *(char **)s : ""; }
void StringDestroy(void *s) { free(*(char **)s); *(char **)s = NULL; }

static void *grow(void *items, int count, size_t size)
{
	return realloc(items, (count + 1) * size);
}

/* The document. */
Document *HostNewDocument(void)
{
	Document *d = calloc(1, sizeof(Document));
	d->scene.document = d;
	return d;
}
Scene *DocumentGetScene(Document *d, int index) { return index == 0 ? &d->scene : NULL; }
int DocumentGetObjectCount(Document *d) { return d->objectCount; }
Object *DocumentGetObject(Document *d, int index)
{
	return index >= 0 && index < d->objectCount ? d->objects[index] : NULL;
}
int DocumentAddObject(Document *d, Object *o)
{
	d->objects = grow(d->objects, d->objectCount, sizeof(Object *));
	d->objects[d->objectCount] = o;
	return d->objectCount++;
}
int DocumentGetObjectIndex(Document *d, Object *o)
{
	for (int i = 0; i < d->objectCount; i++)
		if (d->objects[i] == o) return i;
	return -1;
}
int DocumentAddMaterial(Document *d, Material *m)
{
	d->materials = grow(d->materials, d->materialCount, sizeof(Material *));
	d->materials[d->materialCount] = m;
	return d->materialCount++;
}
static unsigned char *selection(Document *d, int object, int vertex)
{
	Object *o = DocumentGetObject(d, object);
	return o && vertex >= 0 && vertex < o->vertexCount ? &o->selected[vertex] : NULL;
}
int DocumentIsVertexSelected(Document *d, int object, int vertex)
{
	unsigned char *s = selection(d, object, vertex);
	return s ? *s : 0;
}
int DocumentSelectVertex(Document *d, int object, int vertex)
{
	unsigned char *s = selection(d, object, vertex);
	if (s) *s = 1;
	return s != NULL;
}

/* Objects. */
Object *ObjectCreate(void) { return calloc(1, sizeof(Object)); }
void ObjectSetName(Object *o, const char *name, int size)
{
	snprintf(o->name, sizeof o->name, "%.*s", size, name);
}
int ObjectAddVertex(Object *o, MQPoint p)
{
	o->vertices = grow(o->vertices, o->vertexCount, sizeof(MQPoint));
	o->selected = grow(o->selected, o->vertexCount, 1);
	o->vertices[o->vertexCount] = p;
	o->selected[o->vertexCount] = 0;
	return o->vertexCount++;
}
int ObjectGetFaceCount(Object *o) { return o->faceCount; }
int ObjectGetFacePointCount(Object *o, int face)
{
	return face >= 0 && face < o->faceCount ? o->faces[face].count : 0;
}
void ObjectGetFaceVertices(Object *o, int face, int *points)
{
	memcpy(points, o->faces[face].points, o->faces[face].count * sizeof(int));
}
int ObjectAddFace(Object *o, int count, const int *points) /* -1 where it can't */
{
	if (count < 2 || count > MAX_POINTS) return -1;
	for (int i = 0; i < count; i++)
		if (points[i] < 0 || points[i] >= o->vertexCount) return -1;
	o->faces = grow(o->faces, o->faceCount, sizeof(Face));
	Face *f = &o->faces[o->faceCount];
	memset(f, 0, sizeof *f);
	f->count = count;
	f->material = -1;
	memcpy(f->points, points, count * sizeof(int));
	return o->faceCount++;
}
void ObjectSetCoordinate(Object *o, int face, const MQCoordinate *uv)
{
	memcpy(o->faces[face].uv, uv, o->faces[face].count * sizeof(MQCoordinate));
}
void ObjectSetMaterialIndex(Object *o, int face, int material) { o->faces[face].material = material; }
void ObjectSetFaceVertexColor(Object *o, int face, int corner, unsigned color)
{
	if (face >= 0 && face < o->faceCount && corner >= 0 && corner < o->faces[face].count)
		o->faces[face].colors[corner] = color;
}
void ObjectSetColor(Object *o, MQColor color) { o->color = color; }
void ObjectSetColorEnabled(Object *o, int enabled) { o->colorEnabled = enabled; }

/* Materials. */
Material *MaterialCreate(void)
{
	Material *m = calloc(1, sizeof(Material));
	m->alpha = 1;
	return m;
}
void MaterialSetTexture(Material *m, const char *name, int size)
{
	snprintf(m->texture, sizeof m->texture, "%.*s", size, name);
}
void MaterialSetColor(Material *m, MQColor color) { m->color = color; }
void MaterialSetAlpha(Material *m, float value) { m->alpha = value; }
void MaterialSetDiffuse(Material *m, float value) { m->diffuse = value; }
void MaterialSetAmbient(Material *m, float value) { m->ambient = value; }
void MaterialSetSpecular(Material *m, float value) { m->specular = value; }
void MaterialSetPower(Material *m, float value) { m->power = value; }

/* The plug-in's host services. The host has no main window of its own. */
void *GetMainWindowHandle(void) { return NULL; }
Setting *BasePluginBeginSetting(void *plugin)
{
	static Setting setting;
	settingsOpened++;
	setting.opened = 1;
	return &setting;
}
void BasePluginEndSetting(void *plugin, Setting *setting)
{
	settingsClosed++;
	setting->opened = 0;
}

/* Visual objects: drawn by the scene beside the document, not part of it. */
Object *CreateDrawObject(void *plugin, Document *d, int style, int instant)
{
	d->visuals = grow(d->visuals, d->visualCount, sizeof(Object *));
	return d->visuals[d->visualCount++] = ObjectCreate();
}
void DeleteDrawObject(void *plugin, Document *d, Object *o)
{
	for (int i = 0; i < d->visualCount; i++) {
		if (d->visuals[i] != o) continue;
		memmove(&d->visuals[i], &d->visuals[i + 1], (--d->visualCount - i) * sizeof(Object *));
		free(o->vertices);
		free(o->selected);
		free(o->faces);
		free(o);
		return;
	}
}

/* The hit test: the scene is a front view, 100 pixels a unit, the origin at (320, 240), y up. */
static void project(MQPoint p, float *x, float *y) { *x = 320 + 100 * p.x; *y = 240 - 100 * p.y; }

HitTestParam *HitTestPluginParam(HitTestParam *param)
{
	memset(param, 0, sizeof *param);
	param->ObjectIndex = param->VertexIndex = param->LineIndex = param->FaceIndex = -1;
	return param;
}

static MQPoint lerp(MQPoint a, MQPoint b, float t)
{
	MQPoint p = { a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t };
	return p;
}

/* A vertex within 5 pixels, else an edge within 3, else a face under the point; 0 where none. */
int CommandPluginHitTest(void *plugin, Scene *scene, int x, int y, HitTestParam *param)
{
	Document *d = scene->document;
	for (int pass = 1; pass <= 3; pass++) {
		for (int oi = 0; oi < d->objectCount; oi++) {
			Object *o = d->objects[oi];
			for (int v = 0; pass == 1 && v < o->vertexCount; v++) {
				float px, py;
				project(o->vertices[v], &px, &py);
				if (hypotf(px - x, py - y) > 5) continue;
				param->HitType = 1;
				param->HitPos = o->vertices[v];
				param->ObjectIndex = oi;
				param->VertexIndex = v;
				return 1;
			}
			for (int fi = 0; pass > 1 && fi < o->faceCount; fi++) {
				Face *f = &o->faces[fi];
				MQPoint a = o->vertices[f->points[0]];
				float ax, ay;
				project(a, &ax, &ay);
				for (int k = 0; k < f->count; k++) {
					MQPoint p = o->vertices[f->points[k]], q = o->vertices[f->points[(k + 1) % f->count]];
					float px, py, qx, qy;
					project(p, &px, &py);
					project(q, &qx, &qy);
					if (pass == 2) {
						float dx = qx - px, dy = qy - py, len = dx * dx + dy * dy;
						float t = len > 0 ? ((x - px) * dx + (y - py) * dy) / len : 0;
						t = t < 0 ? 0 : t > 1 ? 1 : t;
						if (hypotf(px + dx * t - x, py + dy * t - y) > 3) continue;
						param->HitType = 2;
						param->HitPos = lerp(p, q, t);
						param->LineIndex = k;
					} else {
						/* The fan triangle (a, p, q) in barycentric terms. */
						float det = (px - ax) * (qy - ay) - (qx - ax) * (py - ay);
						if (k == 0 || k == f->count - 1 || det == 0) continue;
						float s = ((x - ax) * (qy - ay) - (qx - ax) * (y - ay)) / det;
						float t = ((px - ax) * (y - ay) - (x - ax) * (py - ay)) / det;
						if (s < 0 || t < 0 || s + t > 1) continue;
						param->HitType = 3;
						param->HitPos = lerp(a, lerp(p, q, t / (s + t > 0 ? s + t : 1)), s + t);
					}
					param->ObjectIndex = oi;
					param->FaceIndex = fi;
					return 1;
				}
			}
		}
	}
	return 0;
}

/* The Keynote station plug-in's stand-in: its own state, and its answers to user messages. */
static int keynoteActive = 1, keynoteFps100 = 3000, keynoteFrame, keynoteVersion = 0x200;
static int keynoteDocuments;

void KeynoteSetFrame(int frame) { keynoteFrame = frame; }

static int KeynoteReceive(const char *description)
{
	int n;
	if (strcmp(description, "IsActive") == 0) return keynoteActive;
	if (strcmp(description, "GetFPS") == 0) return keynoteFps100;
	if (sscanf(description, "FrameMove:%d", &n) == 1) {
		if (n >= 0) keynoteFrame = n;
		return keynoteFrame;
	}
	/* The version of the document format it writes, where it reads the one asked about. */
	if (sscanf(description, "CheckVersion:%d", &n) == 1) return n <= keynoteVersion ? keynoteVersion : 0;
	if (strcmp(description, "CreateXSDocument") == 0) return ++keynoteDocuments;
	if (strcmp(description, "DeleteXSDocument") == 0) return keynoteDocuments > 0 ? keynoteDocuments-- : 0;
	return 0;
}

/* Hands the message to the plug-in it names and gives back its answer; 0 where none takes it. */
int BasePluginSendUserMessage(void *plugin, Document *d, unsigned product, unsigned id, const char *description, void *message)
{
	if (product == 3172082907u && id == 44) return KeynoteReceive(description);
	return 0;
}

/* The host's print of the document, its visual objects and the settings. */
static char *text;
static size_t textLength;

static void put(const char *format, ...)
{
	va_list args;
	va_start(args, format);
	int n = vsnprintf(NULL, 0, format, args);
	va_end(args);
	text = realloc(text, textLength + n + 1);
	va_start(args, format);
	vsnprintf(text + textLength, n + 1, format, args);
	va_end(args);
	textLength += n;
}

static void describeObject(const char *kind, int index, Object *o)
{
	put("%s %d \"%s\": %d vertices, %d faces", kind, index, o->name, o->vertexCount, o->faceCount);
	if (o->colorEnabled) put(", colour (%g, %g, %g)", o->color.r, o->color.g, o->color.b);
	put("\n");
	for (int v = 0; v < o->vertexCount; v++)
		put("  v%d (%g, %g, %g)%s\n", v, o->vertices[v].x, o->vertices[v].y, o->vertices[v].z, o->selected[v] ? " selected" : "");
	for (int fi = 0; fi < o->faceCount; fi++) {
		Face *f = &o->faces[fi];
		put("  f%d", fi);
		for (int k = 0; k < f->count; k++) put(" %d", f->points[k]);
		put(" uv");
		for (int k = 0; k < f->count; k++) put(" (%g, %g)", f->uv[k].u, f->uv[k].v);
		put(" colours");
		for (int k = 0; k < f->count; k++) put(" %08X", f->colors[k]);
		put(" material %d\n", f->material);
	}
}

const char *HostDescribe(Document *d)
{
	textLength = 0;
	for (int i = 0; i < d->objectCount; i++) describeObject("object", i, d->objects[i]);
	for (int i = 0; i < d->materialCount; i++) {
		Material *m = d->materials[i];
		put("material %d: colour (%g, %g, %g), alpha %g, diffuse %g, ambient %g, specular %g, power %g, texture \"%s\"\n",
			i, m->color.r, m->color.g, m->color.b, m->alpha, m->diffuse, m->ambient, m->specular, m->power, m->texture);
	}
	for (int i = 0; i < d->visualCount; i++) describeObject("visual", i, d->visuals[i]);
	put("settings: opened %d, closed %d\n", settingsOpened, settingsClosed);
	return text;
}
