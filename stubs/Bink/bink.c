/*
 * Stand-in for the Bink video SDK (binkw64) and its Unity render plug-in (bink_unity_plugin64),
 * native libraries that can't be had here: this one file is built as both. No codec is here: a
 * movie file is the stand-in's own plain format, three little-endian int32 (width, height, frame
 * count) followed by each frame's pixels, 4 bytes (RGBA) a pixel, rows from the bottom. BinkOpen
 * reads the file (a relative name from the current folder); BinkDoFrame decodes the current frame,
 * BinkCopyToBuffer copies it out, BinkNextFrame counts it played and moves on (after the last
 * frame, back to the first). Nothing is drawn and no sound is made: the render queue calls are
 * accepted and the volume is kept.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct BINK
{
	uint32_t width, height, frames;
	uint32_t frame, played;
	int32_t volume;
	unsigned char *data;
	unsigned char *pixels;
} BINK;

/* The SDK's summary: 31 uint32 fields, the first ten of which the stand-in fills. */
typedef struct BINKSUMMARY
{
	uint32_t Width, Height, TotalTime, FileFrameRate, FileFrameRateDiv, FrameRate, FrameRateDiv, TotalOpenTime, TotalFrames, TotalPlayedFrames;
	uint32_t Rest[21];
} BINKSUMMARY;

static uint32_t read32(const unsigned char *bytes)
{
	return bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | ((uint32_t)bytes[3] << 24);
}

BINK *BinkOpen(const char *name, int64_t flags)
{
	FILE *file = fopen(name, "rb");
	if (file == NULL)
	{
		return NULL;
	}
	fseek(file, 0, SEEK_END);
	long size = ftell(file);
	fseek(file, 0, SEEK_SET);
	unsigned char *data = size >= 12 ? malloc(size) : NULL;
	if (data == NULL || fread(data, 1, size, file) != (size_t)size)
	{
		free(data);
		fclose(file);
		return NULL;
	}
	fclose(file);
	uint32_t width = read32(data), height = read32(data + 4), frames = read32(data + 8);
	if (width == 0 || height == 0 || frames == 0 || (uint64_t)size < 12 + (uint64_t)width * height * 4 * frames)
	{
		free(data);
		return NULL;
	}
	BINK *bink = calloc(1, sizeof(BINK));
	bink->width = width;
	bink->height = height;
	bink->frames = frames;
	bink->volume = 32768;
	bink->data = data;
	bink->pixels = calloc((size_t)width * height, 4);
	return bink;
}

void BinkClose(BINK *bink)
{
	free(bink->data);
	free(bink->pixels);
	free(bink);
}

void BinkGetSummary(BINK *bink, BINKSUMMARY *summary)
{
	memset(summary, 0, sizeof(BINKSUMMARY));
	summary->Width = bink->width;
	summary->Height = bink->height;
	summary->FileFrameRate = summary->FrameRate = 30;
	summary->FileFrameRateDiv = summary->FrameRateDiv = 1;
	summary->TotalTime = bink->frames * 1000 / 30;
	summary->TotalFrames = bink->frames;
	summary->TotalPlayedFrames = bink->played;
}

/* The next frame is always due: the host's loop sets the pace. */
int32_t BinkWait(BINK *bink)
{
	return 0;
}

int32_t BinkDoFrame(BINK *bink)
{
	size_t size = (size_t)bink->width * bink->height * 4;
	memcpy(bink->pixels, bink->data + 12 + size * bink->frame, size);
	return 0;
}

int32_t BinkShouldSkip(BINK *bink)
{
	return 0;
}

void BinkNextFrame(BINK *bink)
{
	bink->played++;
	bink->frame = (bink->frame + 1) % bink->frames;
}

/* Copies the decoded frame into the buffer, row by row at destpitch bytes a row. */
int32_t BinkCopyToBuffer(BINK *bink, unsigned char *dest, int32_t destpitch, uint32_t destheight, uint32_t destx, uint32_t desty, uint32_t flags)
{
	for (uint32_t row = 0; row < bink->height && desty + row < destheight; row++)
	{
		memcpy(dest + (size_t)(desty + row) * destpitch + destx * 4, bink->pixels + (size_t)row * bink->width * 4, (size_t)bink->width * 4);
	}
	return 0;
}

void BinkSetVolume(BINK *bink, uint32_t trackid, int32_t volume)
{
	bink->volume = volume;
}

/* No sound system: the one given is accepted and never opened. */
int32_t BinkSetSoundSystem(void *open, uintptr_t param)
{
	return 1;
}

void *BinkOpenDirectSound(uintptr_t param)
{
	return NULL;
}

/* The render plug-in: a texture set is a token for the movie; the queue draws nothing. */
int BinkRenderQueueInit(int maxSimultaneousFullScreenMovies, int maxSimultaneousMovies)
{
	return 1;
}

int BinkRenderQueueCreateShaders(void)
{
	return 1;
}

void BinkRenderQueueDestroyShaders(void)
{
}

void BinkRenderQueueShutdown(void)
{
}

void *BinkRenderQueueCreateTextureSet(BINK *bink, void *y, void *cb, void *cr, void *a)
{
	return bink;
}

void BinkRenderQueueDestroyTextureSet(void *textureSet, int externalTextures)
{
}

int BinkRenderMovieHasAlpha(BINK *bink)
{
	return 0;
}

int BinkRenderNeedToRegenerateGPUTextureSet(void *textureSet)
{
	return 0;
}

void BinkGetFrameBufferDimensions(BINK *bink, uint32_t *width, uint32_t *height)
{
	*width = bink->width;
	*height = bink->height;
}

void BinkRenderFrameInit(void)
{
}

void BinkRenderPreUpdate(BINK *bink, void *textureSet, void *y, void *cb, void *cr, void *a)
{
}

void BinkRenderPostUpdate(BINK *bink)
{
}

int BinkRenderQueueAdd(BINK *bink, void *textureSet, int autoTickMovie, int drawWidth, int drawHeight, int screenWidth, int screenHeight, float x, float y, float xScale, float yScale, float alpha, int premultipliedAlpha)
{
	return 1;
}

void BindTextureToBinkFrame(BINK *bink, int y, int cb, int cr, int a, uint32_t format, int width, int height)
{
}
